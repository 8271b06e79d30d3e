/*
 * Converts audio files to mono 16-bit PCM at 31250 Hz and can write the result as an encrypted,
 * compressed .ENC file through SecurityUtil. The input reader is chosen by file extension.
 * ReadWaveStream gives the other methods one way to read either plain or .ENC wave files,
 * decrypting an .ENC file fully into memory. Concatenate joins such files into one wave stream,
 * and WavToRaw reduces a wave file to headerless unsigned 8-bit samples. Progress text goes to
 * App.Loading.Status and App.Log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using NAudio.Wave;
using NAudio.CoreAudioApi;

namespace EltaRo.Wave
{
    public class WaveFile
    {
        public static readonly int SAMPLE_RATE = 31250;
        public static readonly int CHANNELS = 1;
        public static readonly int BYTES_PER_SAMPLE = 2;

        static void createWaveFile(Stream stream, IWaveProvider sourceProvider)
        {
            byte[] buffer;
            int bytesRead;
            // Disposing the writer fills in the RIFF header sizes and closes the stream it was
            // given.
            using (var writer = new WaveFileWriter(stream, sourceProvider.WaveFormat))
            {
                // Sized from the source provider's format; with the target format here, 62500
                // bytes per second, that is 250000 bytes.
                buffer = new byte[sourceProvider.WaveFormat.AverageBytesPerSecond * 4]; //4 seconds buffer

                while ((bytesRead = sourceProvider.Read(buffer, 0, buffer.Length)) > 0)
                {
                    writer.Write(buffer, 0, bytesRead);
                }
            }
        }

        static void createWaveFile(string file, IWaveProvider sourceProvider)
        {
            using (var stream = new FileStream(file, FileMode.Create))
            {
                createWaveFile(stream, sourceProvider);
            }
        }

        /// <summary>
        /// The compressing encrypt stream cannot seek, but the wave writer goes back to fill in
        /// header sizes, so the whole wave is built in a MemoryStream first and then written out in
        /// one call.
        /// </summary>
        static void secureWave(string file, IWaveProvider sourceProvider)
        {
            using (var stream = new MemoryStream())
            {
                createWaveFile(stream, sourceProvider);
                using (var destStream = Security.SecurityUtil.CreateEncryptStream(file))
                {
                    // ToArray still works after the writer has closed the MemoryStream, and it
                    // returns the finished header and data.
                    var data = stream.ToArray();
                    destStream.Write(data, 0, data.Length);
                }
            }
        }
        static WaveStream openWave(string input)
        {
            string ext = Path.GetExtension(input);
            // The extension check ignores case through ToUpper. Any extension other than .ENC,
            // .MP3 or .WAV is left to Media Foundation.
            if (ext.ToUpper() == ".ENC")
            {
                // An .ENC file holds an encrypted wave, so it is read from the decrypted in-memory
                // copy.
                return new WaveFileReader(WaveFile.ReadWaveStream(input));
            }
            else if (ext.ToUpper() == ".MP3")
            {
                return new Mp3FileReader(input);
            }
            else if (ext.ToUpper() == ".WAV")
            {
                return new WaveFileReader(input);
            }
            else { return new MediaFoundationReader(input); }
        }
        public static TimeSpan CopyWaveFile(string input, string output)
        {
            try
            {
                string name = input;
                if (name.Length > 30) { name = name.Substring(name.Length - 30); }

                App.Log(App.Loading.Status = "Coping: " + name);
                // PCM, 31250 Hz, 1 channel, 62500 average bytes per second, block align 2, 16 bits
                // per sample.
                WaveFormat format = WaveFormat.CreateCustomFormat( WaveFormatEncoding.Pcm, WaveFile.SAMPLE_RATE, WaveFile.CHANNELS, WaveFile.SAMPLE_RATE * WaveFile.CHANNELS * WaveFile.BYTES_PER_SAMPLE, WaveFile.CHANNELS * WaveFile.BYTES_PER_SAMPLE, WaveFile.BYTES_PER_SAMPLE * 8);
                using (var reader = openWave(input))
                {
                    using (var resampler = new MediaFoundationResampler(reader, format))
                    {
                        // The output extension chooses between encrypted and plain writing,
                        // mirroring openWave's choice for input.
                        if (Path.GetExtension(output).ToUpper() == ".ENC") { secureWave(output, resampler); }
                        else { createWaveFile(output, resampler); }
                    }
                    // Returns the source's total time.
                    return reader.TotalTime;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one while opening or resampling, is logged and reported
                // as a zero duration instead of an exception.
                App.Log(ex);
                return TimeSpan.Zero;
            }
        }

        public static Stream ReadWaveStream(string path)
        {
            string ext = Path.GetExtension(path);
            string name = path;
            if (name.Length > 30) { name = name.Substring(name.Length - 30); }

            if (ext.ToUpper() == ".ENC")
            {
                // The whole decrypted content is copied into memory so the caller gets a seekable
                // stream that a wave reader can position, and the file is closed when this using
                // block ends.
                using (var stream = Security.SecurityUtil.CreateDecryptStream(path))
                {
                    var mem = new MemoryStream();
                    App.Log(App.Loading.Status = "Copying: " + name + " to catch");
                    stream.CopyTo(mem);
                    // Rewinds so the reader starts at the header.
                    mem.Seek(0, SeekOrigin.Begin);
                    return mem;
                }
            }
            App.Log(App.Loading.Status = "Opening: " + name);
            // Other files are opened directly with shared read access. The caller owns the
            // returned stream and must dispose it.
            return File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        /// <summary>
        /// The first readable file sets the output format. A later file in another format throws
        /// inside its own try block and is logged and skipped, as is any file that fails to open.
        /// The output therefore holds the matching files in playlist order.
        /// </summary>
        public static void Concatenate(Stream outStream, List<String> playList)
        {
            byte[] buffer = new byte[1024];
            // Created from the first file that opens; if no file can be read it stays null and
            // nothing is written.
            WaveFileWriter waveFileWriter = null;
            try
            {
                foreach (var sourceFile in playList)
                {
                    try
                    { 
                        using (var stream = ReadWaveStream(sourceFile))
                        {
                            using (var channel = new WaveFileReader( stream))
                            {
                                if (waveFileWriter == null)
                                {
                                    waveFileWriter = new WaveFileWriter(outStream, channel.WaveFormat);
                                }
                                else
                                {
                                    if (!channel.WaveFormat.Equals(waveFileWriter.WaveFormat))
                                        throw new InvalidOperationException("Can't concatenate WAV Files that don't share the same format");
                                }
                                int read;
                                while ((read = channel.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    waveFileWriter.Write(buffer, 0, read);
                                }
                                stream.Close();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        App.Log(ex);
                    }
                }
            }
            finally
            {
                // Disposing the writer fills in the header and also closes outStream.
                waveFileWriter?.Dispose();
            }
        }

        public static void Concatenate(string outputFile, List<String> playList)
        {
            using (var fs = new FileStream(outputFile, FileMode.Create))
            {
                Concatenate(fs, playList);
            }
        }

        /// <summary>
        /// Turns each 16-bit signed sample into one unsigned byte by keeping the high byte and
        /// adding 128. For example, 4660 shifts to 18 and becomes 146, and -32768 shifts to -128
        /// and becomes 0. The output has no header and is half the size of the sample data.
        /// </summary>
        public static void WavToRaw(string input, string output)
        { 
            try
            {
                using (var stream = ReadWaveStream(input))
                {
                    using (var outputStream = new FileStream(output, FileMode.Create))
                    {
                        using (var reader = new WaveFileReader(stream))
                        {
                            byte[] buffer = new byte[2048];
                            // One output byte per two input bytes. The input is read as 16-bit
                            // samples whatever the file's own format is.
                            byte[] data = new byte[buffer.Length / BYTES_PER_SAMPLE];
                            int read;
                            while ((read = reader.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                for (int i = 0; i < read; i += BYTES_PER_SAMPLE)
                                {
                                    Int16 sample = BitConverter.ToInt16(buffer, i);
                                    // The arithmetic shift keeps the sign, so the value is in the
                                    // range -128 to 127 before the offset is added.
                                    sample >>= 8;
                                    sample += 128;
                                    data[i / BYTES_PER_SAMPLE] = (byte)sample;
                                }
                                outputStream.Write(data, 0, read / BYTES_PER_SAMPLE);
                            }
                        }
                    }
                }
            }
            catch (Exception ex) 
            {
                // Logged here and thrown on, so the caller stops instead of copying a missing or
                // cut output.
                App.Log(ex);
                throw;
            }
        }
    }
}
