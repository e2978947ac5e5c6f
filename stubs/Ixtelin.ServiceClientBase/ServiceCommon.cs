// Stand-in for the maker's service library (Ixtelin.ServiceCommon): what a service and its clients share.
// Here a named pipe is a TCP connection on 127.0.0.1 (Mono has no Windows named pipes), its port read from
// a setting, and each message travels as one frame, as a message-mode pipe would deliver it.
using System;
using System.Configuration;
using System.IO;

namespace Ixtelin.ServiceCommon
{
    /// <summary>The kind of service a client talks to.</summary>
    public enum RzServiceType
    {
        RZ_SERVICE_TYPE_GAME
    }

    /// <summary>Where a pipe is found and how one message crosses it.</summary>
    public static class PipeEndpoint
    {
        /// <summary>Port used when no setting names one.</summary>
        public const int DefaultPort = 47810;

        /// <summary>A frame answering the request in flight.</summary>
        public const byte Reply = 0;

        /// <summary>A frame the service sends unasked (an event).</summary>
        public const byte Push = 1;

        /// <summary>
        /// The port of pipe pipeName: the environment variable IXTELIN_PIPE_&lt;pipeName&gt;_PORT, else the
        /// appSettings key "&lt;pipeName&gt;.Port", else DefaultPort.
        /// </summary>
        public static int GetPort(string pipeName)
        {
            string value = Environment.GetEnvironmentVariable("IXTELIN_PIPE_" + pipeName + "_PORT")
                ?? ConfigurationManager.AppSettings[pipeName + ".Port"];
            return string.IsNullOrEmpty(value) ? DefaultPort : int.Parse(value);
        }

        /// <summary>Writes one frame: 4-byte length of what follows, the kind byte, the message.</summary>
        public static void WriteMessage(Stream stream, byte kind, byte[] message)
        {
            byte[] frame = new byte[5 + message.Length];
            BitConverter.GetBytes(message.Length + 1).CopyTo(frame, 0);
            frame[4] = kind;
            message.CopyTo(frame, 5);
            lock (stream)
            {
                stream.Write(frame, 0, frame.Length);
                stream.Flush();
            }
        }

        /// <summary>Reads one frame; null when the other side has closed the pipe.</summary>
        public static byte[] ReadMessage(Stream stream, out byte kind)
        {
            kind = 0;
            byte[] length = ReadExactly(stream, 4);
            if (length == null)
                return null;
            byte[] body = ReadExactly(stream, BitConverter.ToInt32(length, 0));
            if (body == null || body.Length == 0)
                return null;
            kind = body[0];
            byte[] message = new byte[body.Length - 1];
            Array.Copy(body, 1, message, 0, message.Length);
            return message;
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0; read < count; )
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                    return null;
                read += n;
            }
            return buffer;
        }
    }
}
