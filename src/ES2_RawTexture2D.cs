/*
 * Stores a Texture2D as a field count, its raw pixel data and its sampling settings, and loads
 * them back into a given texture. Read dispatches on the field index, so each case must consume
 * exactly what Write emitted for it, in the same order.
 */
using UnityEngine;

public sealed class ES2_RawTexture2D : ES2Type
{

    public ES2_RawTexture2D()
        : base(typeof(Texture2D))
    {
        key = 17;
    }

    public override void Write(object data, ES2Writer writer)
    {
        Texture2D tex = (Texture2D)data;
        writer.writer.Write((byte)6);
        writer.writer.Write(tex.width);
        writer.writer.Write(tex.height);
        writer.writer.Write((int)tex.format);
        byte[] bytes = tex.GetRawTextureData();
        writer.writer.Write(bytes.Length);
        writer.writer.Write(bytes);
        writer.writer.Write((int)tex.filterMode);
        writer.writer.Write(tex.anisoLevel);
        writer.writer.Write((int)tex.wrapMode);
        writer.writer.Write(tex.mipMapBias);
    }

    public override object Read(ES2Reader reader)
    {
        // The 0×0 texture is only a placeholder; case 0 reinitializes it to the stored size and
        // format.
        Texture2D tex = new Texture2D(0, 0);
        Read(reader, tex);
        return tex;
    }

    public override void Read(ES2Reader reader, object obj)
    {
        Texture2D tex = (Texture2D)obj;
        int counter = reader.reader.ReadByte();
        for (int i = 0; i < counter; i++)
        {
            switch (i)
            {
                case 0:
                    // C# evaluates arguments left to right, so width, height and format come off
                    // the stream in the order they were written.
                    tex.Reinitialize(reader.reader.ReadInt32(), reader.reader.ReadInt32(), (TextureFormat)reader.reader.ReadInt32(), false);
                    // The length written before the pixel bytes says how many bytes to take; Apply
                    // then uploads the loaded pixels.
                    tex.LoadRawTextureData(reader.reader.ReadBytes(reader.reader.ReadInt32()));
                    tex.Apply();
                    break;
                case 1:
                    tex.filterMode = (FilterMode)reader.reader.ReadInt32();
                    break;
                case 2:
                    tex.anisoLevel = reader.reader.ReadInt32();
                    break;
                case 3:
                    tex.wrapMode = (TextureWrapMode)reader.reader.ReadInt32();
                    break;
                case 4:
                    tex.mipMapBias = reader.reader.ReadSingle();
                    break;
                default:
                    return;
            }
        }
    }
}
