using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using com.selsario.services;
using Thrift.Transport;
using UnityEngine;

/// <summary>
/// One TCP connection to the support service. A message goes as a 4-byte big-endian length and the
/// compact-protocol MessageWrap; the answer comes back framed the same way.
/// </summary>
public class TcpRequest
{
    public delegate void OnResponse(byte[] data);

    private readonly string addr;
    private readonly int port;
    private TcpClient client;

    public TcpRequest(string addr, int port)
    {
        this.addr = addr;
        this.port = port;
    }

    /// <summary>
    /// The exchange runs on a pool thread; the coroutine waits for it and hands the answer to
    /// onResponse on the main thread. With keepAlive the connection stays open for the next request.
    /// </summary>
    public IEnumerator DoRequest(MessageWrap message, bool keepAlive, bool ignoreAnswer, OnResponse onResponse)
    {
        byte[] request = TMemoryBuffer.SerializeCompact(message);
        byte[] answer = null;
        string error = null;
        bool loading = true;

        ThreadPool.QueueUserWorkItem(threadContext =>
        {
            lock (this)
            {
                try
                {
                    if (client == null)
                        client = new TcpClient(addr, port);
                    NetworkStream stream = client.GetStream();
                    WriteFrame(stream, request);
                    answer = ReadFrame(stream);
                }
                catch (Exception e)
                {
                    error = e.GetType() + " " + e.Message;
                }
                if (!keepAlive || error != null)
                    Close();
            }
            loading = false;
        });

        while (loading)
        {
            yield return null;
        }

        if (error != null)
            Debug.LogError("TcpRequest: " + error);
        else if (!ignoreAnswer && onResponse != null)
            onResponse(answer);
    }

    private void Close()
    {
        if (client != null)
            client.Close();
        client = null;
    }

    private static void WriteFrame(Stream stream, byte[] data)
    {
        byte[] length = BitConverter.GetBytes(data.Length);
        if (BitConverter.IsLittleEndian)
            Array.Reverse(length);
        stream.Write(length, 0, 4);
        stream.Write(data, 0, data.Length);
        stream.Flush();
    }

    private static byte[] ReadFrame(Stream stream)
    {
        byte[] length = new byte[4];
        ReadAll(stream, length);
        if (BitConverter.IsLittleEndian)
            Array.Reverse(length);
        byte[] data = new byte[BitConverter.ToInt32(length, 0)];
        ReadAll(stream, data);
        return data;
    }

    private static void ReadAll(Stream stream, byte[] buffer)
    {
        for (int got = 0, n; got < buffer.Length; got += n)
        {
            if ((n = stream.Read(buffer, got, buffer.Length - got)) <= 0)
                throw new EndOfStreamException("connection closed");
        }
    }
}
