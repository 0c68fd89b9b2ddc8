/*
 * ZipAsync and UnzipAsync hand their work to Run, which starts a dedicated thread for each call
 * and checks a done flag every frame. onDone is then called from the coroutine, never from the
 * worker thread.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Threading;

/// <summary>
/// GZip compression run on a worker thread; the coroutine waits for it and hands over the result,
/// or null when it failed.
/// </summary>
public static class ZipUtil
{
    public static IEnumerator ZipAsync(byte[] data, Action<byte[]> onDone)
    {
        return Run(() => Zip(data), onDone);
    }

    public static IEnumerator UnzipAsync(byte[] data, Action<byte[]> onDone)
    {
        return Run(() => Unzip(data), onDone);
    }

    static IEnumerator Run(Func<byte[]> work, Action<byte[]> onDone)
    {
        byte[] result = null;
        bool done = false;
        Thread thread = new Thread(() =>
        {
            try
            {
                result = work();
            }
            catch (Exception e)
            {
                // The exception is only logged; result stays null, and that null is what onDone
                // receives.
                UnityEngine.Debug.LogError(e);
            }
            // Set after both success and failure, so the coroutine always ends.
            done = true;
        });
        thread.Start();
        while (!done)
            yield return null;
        onDone(result);
    }

    static byte[] Zip(byte[] data)
    {
        using (MemoryStream output = new MemoryStream())
        {
            // The GZipStream is disposed before ToArray so that its final block and footer reach
            // output. MemoryStream.ToArray still works after the stream is closed.
            using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
                gzip.Write(data, 0, data.Length);
            return output.ToArray();
        }
    }

    static byte[] Unzip(byte[] data)
    {
        using (GZipStream gzip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
        using (MemoryStream output = new MemoryStream())
        {
            // Reads until the decompressed stream ends.
            gzip.CopyTo(output);
            return output.ToArray();
        }
    }
}
