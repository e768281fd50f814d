/*
 * Defines the versioned header written at the start of saved binary data, and the parameter
 * objects that carry a BinaryWriter or BinaryReader, the data version and an optional context into
 * save and load code. The header begins with its own size, so a reader consumes the whole header
 * even when it parses only the version. ISaveableContext is an empty base type for extra state
 * that a caller attaches.
 */
using System;
using System.IO;

namespace ALNOMEX.Saveable
{
    public abstract class ISaveableContext
    {
    }

    public class SaveableHeader
    {
        public int version = 0;
        public int headerSize = 16; // 16 bytes will allow us to read X more 4 byte values of headers.

        public SaveableHeader()
        {
        }

        /// <summary>
        /// Writes headerSize, then version, then zero bytes up to headerSize; with the default of
        /// 16 that is 4 + 4 + 8 = 16 bytes.
        /// </summary>
        public void Save( BinaryWriter writer )
        {
            writer.Write( headerSize );
            writer.Write( version );

            // Write padding
            int padding = headerSize - 4 - 4;
            if( padding > 0 )
            {
                byte[] empty = new byte[padding];
                writer.Write( empty );
            }
        }

        public static SaveableHeader FromReader( BinaryReader reader )
        {
            var header = new SaveableHeader();
            header.headerSize = reader.ReadInt32();

            // headerSize includes its own 4 bytes, so the remainder is headerSize - 4: 12 bytes
            // for the default, of which the first 4 hold the version. This consumes exactly what
            // Save wrote, padding included.
            int paddingSize = header.headerSize - 4;
            byte[] bytes = reader.ReadBytes( paddingSize );

            using( var mem = new MemoryStream( bytes ) )
            using( var binReader = new BinaryReader( mem ) )
            {
                header.version = binReader.ReadInt32();
            }

            // Explicitly skip padding, is already read in.

            return header;
        }
    }


    public class SaveableParamSaveDefault : ISaveableParamSave
    {
        protected BinaryWriter writer;

        public SaveableParamSaveDefault(BinaryWriter writer, int version)
        {
            this.writer = writer;
            Version = version;
        }

        public BinaryWriter Writer
        {
            get
            {
                return writer;
            }
        }

        public int Version { get; set; }
        public ISaveableContext Context { get; set; }
    }

    public class SaveableParamLoadDefault : ISaveableParamLoad
    {
        protected BinaryReader reader;

        public SaveableParamLoadDefault(BinaryReader reader, int version)
        {
            this.reader = reader;
            Version = version;
        }

        public BinaryReader Reader
        {
            get
            {
                return reader;
            }
        }

        public int Version { get; set; }
        public ISaveableContext Context { get; set; }
    }
}
