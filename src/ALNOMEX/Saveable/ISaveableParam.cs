/*
 * Parameters for binary save and load: a writer or reader plus a settable version and context.
 */
using System.IO;

namespace ALNOMEX.Saveable
{
    public interface ISaveableParamSave
    {
        BinaryWriter Writer { get; }
        int Version { get; set; }
        ISaveableContext Context { get; set; }
    }

    public interface ISaveableParamLoad
    {
        BinaryReader Reader { get; }
        int Version { get; set; }
        ISaveableContext Context { get; set; }
    }
}
