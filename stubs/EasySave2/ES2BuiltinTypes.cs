// Stand-in for Easy Save 2's built-in ES2Types (ES2_float and the other primitives the stand-in writes).
using System;

public sealed class ES2_float : ES2Type
{
	public ES2_float() : base(typeof(float)) { }
	public override void Write(object data, ES2Writer writer) { writer.writer.Write((float)data); }
	public override object Read(ES2Reader reader) { return reader.reader.ReadSingle(); }
}

internal sealed class ES2_int : ES2Type
{
	public ES2_int() : base(typeof(int)) { }
	public override void Write(object data, ES2Writer writer) { writer.writer.Write((int)data); }
	public override object Read(ES2Reader reader) { return reader.reader.ReadInt32(); }
}

internal sealed class ES2_bool : ES2Type
{
	public ES2_bool() : base(typeof(bool)) { }
	public override void Write(object data, ES2Writer writer) { writer.writer.Write((bool)data); }
	public override object Read(ES2Reader reader) { return reader.reader.ReadBoolean(); }
}

internal sealed class ES2_byte : ES2Type
{
	public ES2_byte() : base(typeof(byte)) { }
	public override void Write(object data, ES2Writer writer) { writer.writer.Write((byte)data); }
	public override object Read(ES2Reader reader) { return reader.reader.ReadByte(); }
}

internal sealed class ES2_long : ES2Type
{
	public ES2_long() : base(typeof(long)) { }
	public override void Write(object data, ES2Writer writer) { writer.writer.Write((long)data); }
	public override object Read(ES2Reader reader) { return reader.reader.ReadInt64(); }
}

internal sealed class ES2_double : ES2Type
{
	public ES2_double() : base(typeof(double)) { }
	public override void Write(object data, ES2Writer writer) { writer.writer.Write((double)data); }
	public override object Read(ES2Reader reader) { return reader.reader.ReadDouble(); }
}

internal sealed class ES2_string : ES2Type
{
	public ES2_string() : base(typeof(string)) { }
	public override void Write(object data, ES2Writer writer) { writer.writer.Write((string)data); }
	public override object Read(ES2Reader reader) { return reader.reader.ReadString(); }
}
