// Stand-in for the XZ.NET package, which no registry here serves: the two streams ConfigurationHelper
// calls, doing real xz through the system's liblzma.so.5 (Debian's liblzma5).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace XZ.NET
{
    internal static class LibLzma
    {
        public const int Ok = 0;
        public const int BufferError = 10;

        [DllImport("liblzma.so.5")]
        public static extern UIntPtr lzma_stream_buffer_bound(UIntPtr inSize);

        [DllImport("liblzma.so.5")]
        public static extern unsafe int lzma_easy_buffer_encode(uint preset, int check, IntPtr allocator, byte* input, UIntPtr inSize, byte* output, ref UIntPtr outPosition, UIntPtr outSize);

        [DllImport("liblzma.so.5")]
        public static extern unsafe int lzma_stream_buffer_decode(ref ulong memoryLimit, uint flags, IntPtr allocator, byte* input, ref UIntPtr inPosition, UIntPtr inSize, byte* output, ref UIntPtr outPosition, UIntPtr outSize);
    }

    /// <summary>
    /// Collects what is written and writes it xz-compressed to the given stream when disposed; the stream stays open.
    /// </summary>
    public class XZOutputStream : MemoryStream
    {
        private readonly Stream target;

        public XZOutputStream(Stream target)
        {
            this.target = target;
        }

        protected override unsafe void Dispose(bool disposing)
        {
            if (disposing && CanRead)
            {
                var input = ToArray();
                var output = new byte[(int)LibLzma.lzma_stream_buffer_bound((UIntPtr)input.Length)];
                var outPosition = UIntPtr.Zero;
                fixed (byte* inputPointer = input, outputPointer = output)
                {
                    // preset 6, check CRC64 (4): what xz itself writes by default
                    if (LibLzma.lzma_easy_buffer_encode(6, 4, IntPtr.Zero, inputPointer, (UIntPtr)input.Length, outputPointer, ref outPosition, (UIntPtr)output.Length) != LibLzma.Ok)
                        throw new IOException("xz compression failed");
                }

                target.Write(output, 0, (int)outPosition);
                target.Flush();
            }

            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Reads the whole given xz stream and serves what it decompresses to.
    /// </summary>
    public class XZInputStream : MemoryStream
    {
        public XZInputStream(Stream source) : base(Decompress(source), false)
        {
        }

        private static unsafe byte[] Decompress(Stream source)
        {
            var input = new MemoryStream();
            source.CopyTo(input);
            var inputBytes = input.ToArray();
            for (var outSize = Math.Max(inputBytes.Length * 4, 4096); ; outSize *= 2)
            {
                var output = new byte[outSize];
                var memoryLimit = ulong.MaxValue;
                var inPosition = UIntPtr.Zero;
                var outPosition = UIntPtr.Zero;
                int result;
                fixed (byte* inputPointer = inputBytes, outputPointer = output)
                {
                    result = LibLzma.lzma_stream_buffer_decode(ref memoryLimit, 0, IntPtr.Zero, inputPointer, ref inPosition, (UIntPtr)inputBytes.Length, outputPointer, ref outPosition, (UIntPtr)outSize);
                }

                if (result == LibLzma.Ok)
                    return output.AsSpan(0, (int)outPosition).ToArray();
                if (result != LibLzma.BufferError)
                    throw new IOException($"xz decompression failed ({result})");
            }
        }
    }
}
