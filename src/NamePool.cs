using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


public class NamePool
{
     public class Name
     {
        NamePool poolRef;
        int index;

        // Creates a name out of str, and holds a reference to the NamePool since the NamePool has the autritative
        // copy of the string.
        public Name( NamePool pool, string str )
        {
           poolRef = pool;
           index = poolRef.FindOrCreateStringIndex( str );
        }

        public Name( NamePool pool, int index )
        {
           poolRef = pool;
           this.index = index;
        }

        public int Index
        {
           get
           {
              return index;
           }
        }

        // casts the Name out to it's string form.
        public static implicit operator string( Name n )
        {
           return n.ToString();
        }

        // Internal method for handling any possibility of nulls in the equality tests.
        private static bool IsValueEqual( Name a, Name b )
        {
           bool aIsNull = object.ReferenceEquals( a, null );
           bool bIsNull = object.ReferenceEquals( b, null );

           // If they are both null references, they are equal
           if( aIsNull && bIsNull )
              return true;

           // Only a is null, they are not equal
           if( aIsNull )
              return false;

           // Only b is null, they are not equal
           if( bIsNull )
              return false;

           return object.ReferenceEquals( a.poolRef, b.poolRef ) && a.Index == b.Index;
        }

        // overrides for the equivalence operator
        public static bool operator ==( Name first, Name second )
        {
           return IsValueEqual( first, second );
        }

        // overrides for the equivalence operator
        public static bool operator !=( Name first, Name second )
        {
           return !IsValueEqual( first, second );
        }

        public override string ToString()
        {
           return poolRef.strings[index];
        }

        public override bool Equals( object obj )
        {
           Name n = obj as Name;
           if( object.ReferenceEquals( n, null ) )
              return false;

           return IsValueEqual( this, n );
        }

        public bool Equals( Name obj )
        {
           // If parameter is null return false.
           if( object.ReferenceEquals( obj, null ) )
              return false;


           return IsValueEqual( this, obj );
        }

        public override int GetHashCode()
        {
           return index.GetHashCode() ^ poolRef.GetHashCode();
        }
     }

     #region Read Write members

     public interface IWriter
     {
        void Write( byte v );
        void Write( UInt16 v );
        void Write( int v );
        void Write( string v );
     }

     public interface IReader
     {
        byte ReadByte();
        UInt16 ReadUInt16();
        int ReadInt32();
        string ReadString();
     }

     #endregion


     #region Fields
     List<string> strings = new List<string>();

     Dictionary<string, int> sringToIntMap = new Dictionary<string, int>();

     #endregion

     public NamePool()
     {
        
     }


     #region Read/Write

     // writes out named header
     public void Write( IWriter writer )
     {

        int count = strings.Count;

        writer.Write( count );

        for( int i = 0; i < count; i++ )
        {
           writer.Write( strings[i] );
        }
     }

     public enum ReadWriteModeEnum
     {
        Full,
        Compact,
     }

     public void Write( IWriter writer,
                          ReadWriteModeEnum mode,
                          List<Name> linkedNames )
     {
        int count = strings.Count;

        writer.Write( count );                        

        for( int i = 0; i < count; i++ )
        {
           writer.Write ( strings [i] );
        }

        Action<int> writeAction = val => { writer.Write(val); };

        if (mode == ReadWriteModeEnum.Compact)
        {
            if (count <= byte.MaxValue)
            {
                writeAction = val => { writer.Write((byte)val); };
            }
            else if (count <= ushort.MaxValue)
            {
                writeAction = val => { writer.Write((UInt16)val); };
            }            
        }        

        writer.Write( linkedNames.Count );

        for( int i = 0; i < linkedNames.Count; i++ )
        {
            writeAction(linkedNames[i].Index);
        }
    }


    // Reads in named header
    public void Read( IReader reader )
    {
        int count = reader.ReadInt32();
        for( int i = 0; i < count; i++ )
        {
           string str = reader.ReadString();
           sringToIntMap[str] = strings.Count;
           strings.Add( str );
        }        
    }


    public void Read( IReader reader,
                          ReadWriteModeEnum mode,
                          List<Name> linkedNames )
    {
        // read in the names
        int totalNameCount = reader.ReadInt32();

        for( int i = 0; i < totalNameCount; i++ )
        {
           string str = reader.ReadString();
            // To match the writer's behavior, we need to never skip adding the string
            // to our pool since that's what the index in the file could be referring too.
           sringToIntMap[str] = strings.Count;
           strings.Add( str );
        }

        Func<int> readIndex = () => { return reader.ReadInt32(); };

        if (mode == ReadWriteModeEnum.Compact)
        {
            if (totalNameCount <= Byte.MaxValue)
            {
                readIndex = () => { return reader.ReadByte(); };
            }
            else if (totalNameCount <= UInt16.MaxValue)
            {
                readIndex = () => { return reader.ReadUInt16(); };
            }
        }

        // read in the list of links
        int linkedNameCount = reader.ReadInt32();
        for( int i = 0; i < linkedNameCount; i++ )
        {
            int idx = readIndex();
            Name n = new Name(this, idx);
            linkedNames.Add( n );
        }
    }


    #endregion

    #region Helper methods

    int FindOrCreateStringIndex( string nameString )
    {
        var index = 0;
        if( sringToIntMap.ContainsKey( nameString ) )
        {
           index = sringToIntMap[nameString];
        }
        else
        {
           index = strings.Count;
           strings.Add( nameString );
           sringToIntMap.Add( nameString, index );
        }
        return index;
    }

    #endregion


    public Name CreateName( string str )
    {
        return new Name( this, str );
    }
}
