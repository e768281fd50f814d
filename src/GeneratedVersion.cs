/*
 * Holds the fixed build number, default content version and three-part app version.
 */
using System;

public static class GeneratedVersion {
    public static readonly int APP_BUILD_VERSION = 1310407;
    public static readonly int APP_CONTENT_VERSION_DEFAULT = 39;
    public static readonly Version VERSION = new Version(1, 31, 4);
}
