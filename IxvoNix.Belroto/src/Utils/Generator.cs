/*
 * Builds test-signal byte buffers sampled at sampleRate. Sinus stores 16-bit samples as two bytes
 * each, in reverse of BitConverter's order, so numberOfSamples is the length in bytes and 8 gives
 * four samples. Square stores one byte per sample: 1 while the sine is positive, else 0.
 */
using System;

namespace IxvoNix.Belroto.Utils
{
    public static class Generator
    {
        public static byte[] Sinus(uint numberOfSamples, double frequency, double amplitude, int sampleRate = 8000)
        {
            var result = new byte[numberOfSamples];

            for (int i = 0; i < result.Length / 2; ++i)
            {
                byte[] array = BitConverter.GetBytes(Convert.ToInt16(amplitude * Math.Sin(2 * Math.PI * i * frequency / sampleRate)));
                result[i * 2] = array[1];
                result[i * 2 + 1] = array[0];
            }

            return result;
        }

        public static byte[] Square(uint numberOfSamples, double frequency, double amplitude = 1, int sampleRate = 8000)
        {
            var result = new byte[numberOfSamples];

            for (int i = 0; i < result.Length; ++i)
            {
                byte array = (byte)((amplitude * Math.Sin(2 * Math.PI * i * frequency / sampleRate)) > 0 ? 1 : 0) ;
                result[i] = array;
            }

            return result;
        }
    }
}
