// Stand-in for the game's server: the support channel (support requests and status checks stored, solutions sent back).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using com.selsario.services;
using NetworkModel.Support;
using Thrift.Transport;

namespace ServerStandIn
{
    // Framing (what TcpRequest speaks): each request is a 4-byte big-endian length and then a compact-protocol MessageWrap;
    // each answer is a 4-byte big-endian length and then a compact-protocol SupportRequestAnswer. One connection carries
    // any number of requests. A solution travels AES-CBC (PKCS7) encrypted with the request's SessionId key and iv,
    // as a compact-protocol Solution.
    public class SupportHandler
    {
        class Request
        {
            public string Uid;
            public ServiceOpp Opp;
            public int Env;
            public UserProfile Profile;
            public Solution Solution;
        }

        readonly Dictionary<string, Request> requests = new Dictionary<string, Request>();

        public void Serve(Stream stream)
        {
            byte[] message;
            while ((message = ReadFrame(stream)) != null)
            {
                byte[] answer = TMemoryBuffer.SerializeCompact(Answer(TMemoryBuffer.DeSerializeCompact<MessageWrap>(message)));
                byte[] length = BitConverter.GetBytes(answer.Length);
                if (BitConverter.IsLittleEndian) Array.Reverse(length);
                stream.Write(length, 0, 4);
                stream.Write(answer, 0, answer.Length);
                stream.Flush();
            }
        }

        static byte[] ReadFrame(Stream stream)
        {
            byte[] length = new byte[4];
            if (!ReadAll(stream, length)) return null;
            if (BitConverter.IsLittleEndian) Array.Reverse(length);
            int size = BitConverter.ToInt32(length, 0);
            if (size < 0 || size > 64 << 20) return null;
            byte[] message = new byte[size];
            return ReadAll(stream, message) ? message : null;
        }

        static bool ReadAll(Stream stream, byte[] buffer)
        {
            for (int got = 0, n; got < buffer.Length; got += n)
                if ((n = stream.Read(buffer, got, buffer.Length - got)) <= 0) return false;
            return true;
        }

        // A support request or status check gets a new uid; a solution check answers its request's solution, if any yet.
        public SupportRequestAnswer Answer(MessageWrap wrap)
        {
            lock (this)
            {
                SupportRequestAnswer answer = new SupportRequestAnswer();
                if (wrap.Opp != ServiceOpp.SolutionCheck)
                {
                    Request request = new Request { Uid = Guid.NewGuid().ToString("N"), Opp = wrap.Opp, Env = wrap.Env, Profile = wrap.Profile };
                    requests[request.Uid] = request;
                    Console.WriteLine("support: " + request.Opp + " " + request.Uid + " env " + request.Env);
                    answer.Uid = request.Uid;
                    return answer;
                }
                Request found;
                if (wrap.RequestUid == null || !requests.TryGetValue(wrap.RequestUid, out found)) return answer;
                answer.Uid = found.Uid;
                if (found.Solution != null && wrap.Session != null)
                    answer.Solution = Encrypt(wrap.Session, TMemoryBuffer.SerializeCompact(found.Solution));
                return answer;
            }
        }

        static byte[] Encrypt(SessionId session, byte[] data)
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(session.Key, session.Iv))
                return encryptor.TransformFinalBlock(data, 0, data.Length);
        }

        // What support decided for a request; false when there is no such request.
        public bool SetSolution(string requestUid, Solution solution)
        {
            lock (this)
            {
                Request request;
                if (requestUid == null || !requests.TryGetValue(requestUid, out request)) return false;
                solution.RequestUid = requestUid;
                request.Solution = solution;
                return true;
            }
        }
    }
}
