/*
 * Exposes the ALNOMEX preferences facade under the System namespace.
 */
namespace System
{
    public class PlayerPrefs : ALNOMEX.PlayerPrefs
    {
    }
}
