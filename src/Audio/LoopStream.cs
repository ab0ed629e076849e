using System;
using System.Linq;
using NAudio.Wave;

namespace MonoProtoFramework.Audio
{
    /// <summary>
    /// Wraps a finite stream so reads wrap back to the start and keep filling the buffer until it
    /// is full or the game shuts down.
    /// </summary>
    public class LoopStream : WaveStream
    {
        private readonly WaveStream sourceStream;
        public LoopStream ( WaveStream sourceStream )
        {
            this.sourceStream = sourceStream;
        }

        public override WaveFormat WaveFormat
        {
            get { return sourceStream.WaveFormat; }
        }

        public override Int64 Length
        {
            // Large enough to look endless to consumers.
            get { return Int64.MaxValue / 32; } // Since it never ends, Length is actually irrelevant.
        }

        public override Int64 Position
        {
            get { return sourceStream.Position; }
            set { sourceStream.Position = value; }
        }

        /// <summary>
        /// Reports data available until shutdown, keeping playback alive indefinitely.
        /// </summary>
        public override bool HasData ( int count )
        {
            return !BaseGame.ShuttingDown;
        }

        /// <summary>
        /// A short read means the source ended, so position is reset and the loop reads again to
        /// fill the remainder; any exception ends playback by returning 0.
        /// </summary>
        public override int Read ( byte[] buffer, int offset, int count )
        {
            int totalBytesRead = 0;
            try
            {
                //Loop until we reach end of count/buffer or we've finished the stream
                while ( !BaseGame.ShuttingDown && totalBytesRead < count && sourceStream != null )
                {
                    int bytesRequired = count - totalBytesRead;

                    //Actually read from the stream
                    int bytesRead = sourceStream.Read( buffer, offset + totalBytesRead, bytesRequired );

                    //Check if we've reached the end of the stream (according to the fill count)
                    if ( bytesRead < bytesRequired && sourceStream != null )
                    {
                        //Reset to start of the stream
                        sourceStream.Position = 0;
                    }

                    //Make sure position is right if we've got to the end of the stream naturally
                    if ( sourceStream != null && sourceStream.Position >= sourceStream.Length )
                    {
                        sourceStream.Position = 0;
                    }

                    totalBytesRead += bytesRead;
                }
            }
            catch ( Exception )
            {
                return 0;
            }

            return totalBytesRead;
        }

        /// <summary>
        /// Owns the wrapped stream and disposes it with itself.
        /// </summary>
        protected override void Dispose ( bool disposing )
        {
            sourceStream.Dispose();
            base.Dispose( disposing );
        }
    }
}
