using System;
using System.IO;
using System.Linq;
using KBEngine;
using Xunit;

namespace Game.Tests
{
    // What the tests do as the player's client: type the start's commands, look at the requests the
    // server received, check that nothing went wrong, and catch what the game prints.
    public static class Client
    {
        // Commands as typed, one by one; each must neither fail nor let game code throw inside the engine.
        public static void Run(params string[] lines)
        {
            foreach (string line in lines)
            {
                int exceptions = UnityEngine.Debug.ExceptionCount;
                string printed;
                using (Captured output = Capture())
                {
                    Commands.Run(line);
                    printed = output.ToString();
                }
                Assert.DoesNotContain("error: ", printed);
                Assert.Equal(exceptions, UnityEngine.Debug.ExceptionCount);
                Assert.Empty(GameServer.Errors);
            }
        }

        // Commands as typed, one by one, with no check of their own.
        public static void Type(params string[] lines)
        {
            foreach (string line in lines)
                Commands.Run(line);
        }

        // the requests of that method the server received, in order
        public static GameServer.Request[] Sent(string method)
        {
            return GameServer.Received.Where(r => r.Method == method).ToArray();
        }

        // whether the server received that request with exactly these arguments
        public static bool SentWith(string method, params object[] args)
        {
            return GameServer.Received.Any(r => r.Method == method && r.Args.SequenceEqual(args));
        }

        // how many requests of that method the server received
        public static int Count(string method)
        {
            return GameServer.Received.Count(r => r.Method == method);
        }

        // nothing in game code threw since the count was taken, and the server saw no error
        public static void NoFaults(int exceptions)
        {
            Assert.Empty(GameServer.Errors);
            Assert.Equal(exceptions, UnityEngine.Debug.ExceptionCount);
        }

        // as above, and the game printed no error it caught
        public static void NoFaults(int exceptions, string printed)
        {
            NoFaults(exceptions);
            Assert.DoesNotContain("<color=#C50909FF>", printed);
        }

        // Console output caught from now until disposed.
        public static Captured Capture()
        {
            return new Captured();
        }

        public sealed class Captured : IDisposable
        {
            readonly TextWriter console = Console.Out;
            readonly StringWriter output = new StringWriter();

            internal Captured()
            {
                Console.SetOut(output);
            }

            // what was printed so far
            public override string ToString()
            {
                return output.ToString();
            }

            public void Dispose()
            {
                Console.SetOut(console);
            }
        }
    }
}
