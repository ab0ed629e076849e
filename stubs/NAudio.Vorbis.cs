// Stand-in for NAudio.Vorbis (the NAudio.Vorbis package's VorbisWaveReader, which joins NAudio to
// the NVorbis decoder). This is a stand-in, not the real package: it decodes through the NVorbis
// 0.10.5 package (NVorbis.VorbisReader) and serves the decoded audio as an NAudio WaveStream of
// 32-bit IEEE float samples.
using System;
using System.IO;
using NAudio.Wave;
using NVorbis;

namespace NAudio.Vorbis
{
    /// <summary>
    /// Reads an Ogg Vorbis file or stream as interleaved 32-bit float PCM. Length and Position are
    /// in bytes of that PCM; setting Position seeks the decoder.
    /// </summary>
    public class VorbisWaveReader : WaveStream
    {
        private readonly object sync = new object();
        private readonly WaveFormat waveFormat;
        private VorbisReader reader;
        private float[] sampleBuffer;
        /// <summary>
        /// Set when Position is set to the end or beyond. NVorbis cannot seek to the sample just
        /// past the last one, so the end is held here instead: Read returns 0 and Position
        /// reports Length until the next seek.
        /// </summary>
        private bool parkedAtEnd;

        /// <summary>
        /// Opens the named file; the reader owns the file and closes it on Dispose.
        /// </summary>
        public VorbisWaveReader(string fileName)
            : this(new VorbisReader(fileName))
        {
        }

        /// <summary>
        /// Reads from a stream the caller keeps ownership of: Dispose does not close it, as with
        /// NAudio's other readers built from a stream (WaveFileReader, Mp3FileReader).
        /// </summary>
        public VorbisWaveReader(Stream sourceStream)
            : this(new VorbisReader(sourceStream ?? throw new ArgumentNullException(nameof(sourceStream)), false))
        {
        }

        private VorbisWaveReader(VorbisReader vorbisReader)
        {
            reader = vorbisReader;
            try
            {
                waveFormat = WaveFormat.CreateIeeeFloatWaveFormat(reader.SampleRate, reader.Channels);
            }
            catch
            {
                reader.Dispose();
                throw;
            }
        }

        public override WaveFormat WaveFormat
        {
            get { return waveFormat; }
        }

        /// <summary>
        /// Decoded length in bytes: total samples per channel times the block size.
        /// </summary>
        public override long Length
        {
            get
            {
                lock (sync)
                {
                    return OpenReader().TotalSamples * waveFormat.BlockAlign;
                }
            }
        }

        /// <summary>
        /// Current position in bytes. Setting it seeks to the sample frame holding that byte
        /// (rounded down to a whole frame); a position at or past the end leaves the reader at
        /// the end.
        /// </summary>
        public override long Position
        {
            get
            {
                lock (sync)
                {
                    VorbisReader vorbis = OpenReader();
                    long frame = parkedAtEnd ? vorbis.TotalSamples : vorbis.SamplePosition;
                    return frame * waveFormat.BlockAlign;
                }
            }
            set
            {
                lock (sync)
                {
                    VorbisReader vorbis = OpenReader();
                    if (value < 0)
                    {
                        throw new ArgumentOutOfRangeException(nameof(value), "Position cannot be negative.");
                    }
                    long frame = value / waveFormat.BlockAlign;
                    if (frame >= vorbis.TotalSamples)
                    {
                        parkedAtEnd = true;
                    }
                    else
                    {
                        parkedAtEnd = false;
                        vorbis.SamplePosition = frame;
                    }
                }
            }
        }

        /// <summary>
        /// Fills buffer with whole sample frames of float PCM and returns the number of bytes
        /// written; 0 means the end of the audio. After Dispose it also returns 0, so a playback
        /// thread that races the disposal simply sees the end.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException(nameof(buffer));
            }
            if (offset < 0 || count < 0 || offset + count > buffer.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(count), "offset and count must lie within the buffer.");
            }

            lock (sync)
            {
                if (reader == null || parkedAtEnd)
                {
                    return 0;
                }

                int blockAlign = waveFormat.BlockAlign;
                int floatsWanted = (count / blockAlign) * waveFormat.Channels;
                if (floatsWanted == 0)
                {
                    return 0;
                }

                if (sampleBuffer == null || sampleBuffer.Length < floatsWanted)
                {
                    sampleBuffer = new float[floatsWanted];
                }

                int floatsRead = 0;
                while (floatsRead < floatsWanted)
                {
                    int got = reader.ReadSamples(sampleBuffer, floatsRead, floatsWanted - floatsRead);
                    if (got <= 0)
                    {
                        break;
                    }
                    floatsRead += got;
                }

                int bytesRead = floatsRead * sizeof(float);
                Buffer.BlockCopy(sampleBuffer, 0, buffer, offset, bytesRead);
                return bytesRead;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (sync)
                {
                    if (reader != null)
                    {
                        reader.Dispose();
                        reader = null;
                    }
                    sampleBuffer = null;
                }
            }
            base.Dispose(disposing);
        }

        private VorbisReader OpenReader()
        {
            if (reader == null)
            {
                throw new ObjectDisposedException(nameof(VorbisWaveReader));
            }
            return reader;
        }
    }
}
