/*
 * Serializes an AudioClip as a field count, its name, sample count, channel count, frequency and
 * raw float samples, and builds a new clip from that layout on load. Read walks the fields by
 * index up to the stored count.
 */
using System.ComponentModel;
using UnityEngine;

[EditorBrowsable(EditorBrowsableState.Never)]
public sealed class ES2_AudioClip : ES2Type
{

    public ES2_AudioClip()
        : base(typeof(AudioClip))
    {
        key = 25;
    }

    public override void Write(object data, ES2Writer writer)
    {
        AudioClip clip = (AudioClip)data;
        writer.writer.Write((byte)5);
        // GetData fills interleaved samples for every channel, so the buffer needs samples ×
        // channels floats; 44100 samples in stereo give 88200.
        float[] samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);
        writer.writer.Write(clip.name);
        writer.writer.Write(clip.samples);
        writer.writer.Write(clip.channels);
        writer.writer.Write(clip.frequency);
        writer.Write(samples);
    }

    public override object Read(ES2Reader reader)
    {
        AudioClip audio = null;
        string name = "";
        int samples = 0;
        int channels = 0;
        int frequency = 0;
        int counter = reader.reader.ReadByte();
        for (int i = 0; i < counter; i++)
        {
          switch (i)
            {
                case 0:
                    name = reader.reader.ReadString();
                    break;
                case 1:
                    samples = reader.reader.ReadInt32();
                    break;
                case 2:
                    channels = reader.reader.ReadInt32();
                    break;
                case 3:
                    frequency = reader.reader.ReadInt32();
                    break;
                case 4:
                    // The clip can only be made here, once the four values before it are known;
                    // with a stored count under 5, Read returns null.
                    audio = AudioClip.Create(name, samples, channels, frequency, false);
                    float[] fsamples = reader.ReadArray<float>(new ES2_float());
                    audio.SetData(fsamples, 0);
                    break;
                default:
                    return audio;
            }
        }

        return audio;
    }
}
