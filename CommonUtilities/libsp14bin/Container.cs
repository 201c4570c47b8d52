using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

// A signed firmware container file (the NGP.bin of a firmware package):
//
//   magic    4 bytes, ASCII "SP14"
//   items    one after another up to the end of the file, each a run of tag-length-value records:
//              tag     1 byte
//              length  4 bytes, unsigned, little-endian
//              value   length bytes
//            A record whose tag is a Container.Field holds one field of the item (each tag at
//            most once an item). The record with tag 0xFF holds the item's data (a signed
//            archive) and ends the item.
//
// A file without the magic, with a tag of neither kind, a field given twice in an item, a
// record cut short, or fields after the last data record is not a container.
namespace libsp14bin
{
    /// <summary>
    /// The items of a signed firmware container file.
    /// </summary>
    public class Container
    {
        /// <summary>
        /// The tags of an item's fields.
        /// </summary>
        public enum Field : byte
        {
            /// <summary>
            /// Kind of the item's data.
            /// </summary>
            FIELD_TYPE = 0x01,
            /// <summary>
            /// Version of the signing of the item's data.
            /// </summary>
            FIELD_SIGNING_VERSION = 0x02,
            /// <summary>
            /// Firmware version the item's data carries.
            /// </summary>
            FIELD_VERSION = 0x03,
            /// <summary>
            /// Name of the item.
            /// </summary>
            FIELD_NAME = 0x04,
            /// <summary>
            /// Checksum of the item's data.
            /// </summary>
            FIELD_CHECKSUM = 0x05
        }

        /// <summary>
        /// One item of the container: its fields, by tag, with their raw values, and its data.
        /// </summary>
        public class Item
        {
            public Item()
            {
                Fields = new Dictionary<Field, byte[]>();
            }

            public Dictionary<Field, byte[]> Fields { get; private set; }

            public byte[] Data { get; internal set; }
        }

        private const byte DATA_TAG = 0xFF;

        private static readonly byte[] Magic = Encoding.ASCII.GetBytes("SP14");

        /// <summary>
        /// Reads the container file at path; throws when the file is not one.
        /// </summary>
        public Container(string path)
        {
            Items = new List<Item>();
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                var stream = reader.BaseStream;
                if (!Magic.SequenceEqual(reader.ReadBytes(Magic.Length)))
                {
                    throw new InvalidDataException("Not a firmware container: " + path);
                }

                var item = new Item();
                while (stream.Position < stream.Length)
                {
                    var tag = reader.ReadByte();
                    var length = reader.ReadUInt32();
                    if (length > stream.Length - stream.Position)
                    {
                        throw new InvalidDataException("Record cut short at offset " + stream.Position);
                    }
                    var value = reader.ReadBytes((int)length);

                    if (tag == DATA_TAG)
                    {
                        item.Data = value;
                        Items.Add(item);
                        item = new Item();
                    }
                    else if (Enum.IsDefined(typeof(Field), tag))
                    {
                        // Add throws for a field the item already has.
                        item.Fields.Add((Field)tag, value);
                    }
                    else
                    {
                        throw new InvalidDataException("Unknown tag " + tag + " in " + path);
                    }
                }
                if (item.Fields.Count > 0)
                {
                    throw new InvalidDataException("Item without data at the end of " + path);
                }
            }
        }

        /// <summary>
        /// The items in the order the file holds them.
        /// </summary>
        public List<Item> Items { get; private set; }
    }
}
