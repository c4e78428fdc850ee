// Stand-in for Normcore's models and their serialization (Normal.Realtime.RealtimeModel and
// Normal.Realtime.Serialization): a model writes its changed properties, each as its id and value, and a copy of it
// reads them back. The in-process room carries the bytes between clients.
using System;
using System.IO;
using System.Text;
using Normal.Realtime.Serialization;

namespace Normal.Realtime
{
    public abstract class RealtimeModel
    {
        protected RealtimeModel(object meta, RealtimeModel parent) { }

        /// <summary>True on the copy of the client that created it, before anything was read into it.</summary>
        public bool isFreshModel { get; internal set; }

        // Lengths are worked out anew on every write here, so nothing cached needs dropping.
        protected void InvalidateReliableLength() { }
        protected void InvalidateContextLength(StreamContext context) { }

        protected virtual void OnParentReplaced(RealtimeModel previousParent, RealtimeModel currentParent) { }
        protected abstract int WriteLength(StreamContext context);
        protected abstract void Write(WriteStream stream, StreamContext context);
        protected abstract void Read(ReadStream stream, StreamContext context);

        /// <summary>The changed properties, or all of them; null when there is nothing to send.</summary>
        internal byte[] Serialize(bool fullModel)
        {
            var context = new StreamContext(fullModel);
            int length = WriteLength(context);
            if (length == 0) return null;
            var bytes = new MemoryStream(length);
            Write(new WriteStream(bytes), context);
            return bytes.ToArray();
        }

        internal void Deserialize(byte[] data) => Read(new ReadStream(data), new StreamContext(false));
    }
}

namespace Normal.Realtime.Serialization
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RealtimeModelAttribute : Attribute
    {
        public RealtimeModelAttribute() { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RealtimePropertyAttribute : Attribute
    {
        public RealtimePropertyAttribute(uint propertyID, bool reliable, bool createEvent) { }
    }

    public sealed class StreamContext
    {
        internal readonly bool fullModel;
        internal StreamContext(bool fullModel) => this.fullModel = fullModel;
    }

    public sealed class WriteStream
    {
        readonly BinaryWriter writer;
        internal WriteStream(Stream stream) => writer = new BinaryWriter(stream);

        internal void WriteProperty(uint propertyID, byte[] value)
        {
            writer.Write(propertyID);
            writer.Write(value.Length);
            writer.Write(value);
        }
    }

    public sealed class ReadStream
    {
        readonly BinaryReader reader;
        internal byte[] value;
        internal ReadStream(byte[] data) => reader = new BinaryReader(new MemoryStream(data));

        public bool ReadNextPropertyID(out uint propertyID)
        {
            propertyID = 0;
            if (reader.BaseStream.Position >= reader.BaseStream.Length) return false;
            propertyID = reader.ReadUInt32();
            value = reader.ReadBytes(reader.ReadInt32());
            return true;
        }

        public void SkipProperty() => value = null;
    }

    public class ReliableProperty<T>
    {
        readonly uint id;
        T _value;
        bool changed;

        public ReliableProperty(uint propertyID, T value)
        {
            id = propertyID;
            _value = value;
        }

        public T value
        {
            get => _value;
            set
            {
                _value = value;
                changed = true;
            }
        }

        public int WriteLength(StreamContext context) => changed || context.fullModel ? 8 + Encode(_value).Length : 0;

        public bool Write(WriteStream stream, StreamContext context)
        {
            if (!changed && !context.fullModel) return false;
            stream.WriteProperty(id, Encode(_value));
            if (!context.fullModel) changed = false;
            return true;
        }

        public bool Read(ReadStream stream, StreamContext context)
        {
            var read = Decode(stream.value);
            if (Equals(read, _value)) return false;
            _value = read;
            return true;
        }

        // Normcore drops the callback it waits on for the server's acknowledgement; the in-process room sends none.
        public void UnsubscribeCallback() { }

        static byte[] Encode(T value) => value switch
        {
            string s => Encoding.UTF8.GetBytes(s),
            float f => BitConverter.GetBytes(f),
            bool b => BitConverter.GetBytes(b),
            int i => BitConverter.GetBytes(i),
            null => Array.Empty<byte>(),
            _ => throw new NotSupportedException(typeof(T).Name),
        };

        static T Decode(byte[] data) => (T)(typeof(T) == typeof(string) ? Encoding.UTF8.GetString(data)
            : typeof(T) == typeof(float) ? BitConverter.ToSingle(data)
            : typeof(T) == typeof(bool) ? BitConverter.ToBoolean(data)
            : (object)BitConverter.ToInt32(data));
    }
}
