// Stand-in for the game server: accounts, best scores, ranks and daily sign-ins, kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
    public class Program
    {
        // Message codes and return codes of the client (src/XSocketClient).
        const short CodeLogin = 160, CodeUpdateScore = 161, CodeGetRank = 162, CodeRegister = 163;
        const short CodeSignIn = 164, CodeShare = 165, CodeGetSignInInfo = 166;
        const short Succeed = 0, AccountExist = 93, PasswordWrong = 95, AccountWrong = 96, SignedToday = 97;
        const int MaxFrame = 2048, RankListSize = 20, SignInCycle = 8;

        class Account
        {
            public string Name;
            public string Password;
            public ulong Uid;
            public int PlayerId;
            public Dictionary<short, int> Best = new Dictionary<short, int>();
            public int SignCount;
            public DateTime LastSignIn = DateTime.MinValue;
        }

        static readonly object stateLock = new object();
        static readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        static ulong nextUid = 10000001;

        public static void Main(string[] args)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 29000);
            listener.Start();
            Console.WriteLine("GameServer listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        // Reads frames (int32 length including the 24-byte outer header) and answers each request once.
        static void Serve(TcpClient client)
        {
            Account account = null;
            using (client)
            {
                NetworkStream stream = client.GetStream();
                try
                {
                    byte[] head = new byte[4];
                    while (ReadFully(stream, head, 4))
                    {
                        int length = (head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3];
                        if (length < 24 + 18 || length > MaxFrame)
                        {
                            break;
                        }
                        byte[] frame = new byte[length];
                        if (!ReadFully(stream, frame, length - 4, 4))
                        {
                            break;
                        }
                        byte[] reply = Handle(new Reader(frame, 24), ref account);
                        if (reply != null)
                        {
                            stream.Write(reply, 0, reply.Length);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Connection lost or a malformed frame: drop this client.
                    Console.WriteLine("Client dropped: " + e.Message);
                }
            }
        }

        static bool ReadFully(NetworkStream stream, byte[] buffer, int count, int offset = 0)
        {
            while (count > 0)
            {
                int read = stream.Read(buffer, offset, count);
                if (read <= 0)
                {
                    return false;
                }
                offset += read;
                count -= read;
            }
            return true;
        }

        static byte[] Handle(Reader request, ref Account account)
        {
            short code = request.Int16();
            short type = request.Int16();
            int seq = request.Int32();
            request.Skip(1 + 1 + 4 + 4);
            if (type != 0)
            {
                return null;
            }
            Writer body = new Writer();
            short ret = Succeed;
            lock (stateLock)
            {
                switch (code)
                {
                    case CodeRegister:
                        {
                            string name = request.String();
                            string password = request.String();
                            if (accounts.ContainsKey(name))
                            {
                                ret = AccountExist;
                                body.UInt64(0);
                                break;
                            }
                            Account created = new Account { Name = name, Password = password, Uid = nextUid++, PlayerId = accounts.Count + 1 };
                            accounts.Add(name, created);
                            body.UInt64(created.Uid);
                            Console.WriteLine("Register " + name + " uid " + created.Uid);
                            return Reply(code, seq, ret, body, created);
                        }
                    case CodeLogin:
                        {
                            request.Skip(8 + 4 + 4);
                            string name = request.String();
                            string password = request.String();
                            Account found;
                            if (!accounts.TryGetValue(name, out found))
                            {
                                ret = AccountWrong;
                            }
                            else if (found.Password != password)
                            {
                                ret = PasswordWrong;
                            }
                            else
                            {
                                account = found;
                            }
                            body.UInt64(ret == Succeed ? account.Uid : 0);
                            body.Int32(ret == Succeed ? account.PlayerId : 0);
                            Console.WriteLine("Login " + name + " -> " + ret);
                            break;
                        }
                    case CodeUpdateScore:
                        {
                            request.Skip(8);
                            short scoreType = request.Int16();
                            int num = request.Int32();
                            if (account == null)
                            {
                                ret = AccountWrong;
                                break;
                            }
                            int best;
                            if (!account.Best.TryGetValue(scoreType, out best) || num > best)
                            {
                                account.Best[scoreType] = num;
                            }
                            Console.WriteLine("Score " + account.Name + " type " + scoreType + " " + num);
                            break;
                        }
                    case CodeGetRank:
                        {
                            request.Skip(8);
                            short scoreType = request.Int16();
                            if (account == null)
                            {
                                ret = AccountWrong;
                                body.UInt64(0).Int16(scoreType).Int16(0);
                                break;
                            }
                            body.UInt64(account.Uid).Int16(scoreType);
                            WriteRank(body, scoreType, account);
                            Console.WriteLine("Rank type " + scoreType + " for " + account.Name);
                            break;
                        }
                    case CodeSignIn:
                        {
                            if (account == null)
                            {
                                ret = AccountWrong;
                                body.UInt64(0).Int32(0);
                                break;
                            }
                            if (account.LastSignIn == DateTime.Today)
                            {
                                ret = SignedToday;
                            }
                            else
                            {
                                account.SignCount = account.SignCount % SignInCycle + 1;
                                account.LastSignIn = DateTime.Today;
                            }
                            body.UInt64(account.Uid).Int32(account.SignCount);
                            Console.WriteLine("SignIn " + account.Name + " -> " + ret + " count " + account.SignCount);
                            break;
                        }
                    case CodeGetSignInInfo:
                        {
                            if (account == null)
                            {
                                ret = AccountWrong;
                                body.UInt64(0).Int32(0).Int32(0);
                                break;
                            }
                            bool signedToday = account.LastSignIn == DateTime.Today;
                            // Gifts claimed in the current cycle; slot Count is today's when not signed yet.
                            body.UInt64(account.Uid).Int32(signedToday ? account.SignCount : account.SignCount % SignInCycle);
                            body.Int32(signedToday ? 0 : 1);
                            Console.WriteLine("SignInInfo " + account.Name + " count " + account.SignCount + (signedToday ? " signed today" : ""));
                            break;
                        }
                    case CodeShare:
                        {
                            request.Skip(8);
                            int shareType = request.Int32();
                            if (account == null)
                            {
                                ret = AccountWrong;
                            }
                            Console.WriteLine("Share type " + shareType + " -> " + ret);
                            break;
                        }
                    default:
                        Console.WriteLine("Unknown code " + code);
                        return null;
                }
                return Reply(code, seq, ret, body, account);
            }
        }

        // Own entry first (rank 0 when the account has no score of this type), then the best players.
        static void WriteRank(Writer body, short scoreType, Account own)
        {
            List<Account> ranked = accounts.Values.Where(a => a.Best.ContainsKey(scoreType))
                .OrderByDescending(a => a.Best[scoreType]).ThenBy(a => a.Uid).ToList();
            int ownIndex = ranked.IndexOf(own);
            List<Account> entries = new List<Account> { own };
            entries.AddRange(ranked.Take(RankListSize));
            Writer list = new Writer();
            int count = 0;
            foreach (Account a in entries)
            {
                int entrySize = 2 + 8 + 4 + 2 + a.Name.Length;
                if (24 + 18 + 2 + 8 + 2 + 2 + list.Length + entrySize > MaxFrame)
                {
                    break;
                }
                int rank = count == 0 ? ownIndex + 1 : count;
                int score;
                a.Best.TryGetValue(scoreType, out score);
                list.Int16((short)rank).UInt64(a.Uid).Int32(score).String(a.Name);
                count++;
            }
            body.Int16((short)count).Bytes(list.ToArray());
        }

        // Outer header (length, 1, 2, dialog id, uid, 5, 0), inner header with the player id before the room id, return code, payload.
        static byte[] Reply(short code, int seq, short ret, Writer body, Account account)
        {
            int playerId = account != null ? account.PlayerId : 0;
            byte[] payload = body.ToArray();
            Writer frame = new Writer();
            frame.Int32(24 + 18 + 2 + payload.Length).Int16(1).Int32(2).Int32(playerId).UInt64(account != null ? account.Uid : 0).Byte(5).Byte(0);
            frame.Int16(code).Int16(1).Int32(seq).Byte(1).Byte(0).Int32(playerId).Int32(0);
            frame.Int16(ret).Bytes(payload);
            return frame.ToArray();
        }

        // Big-endian reader; strings are an int16 length and one byte a char.
        class Reader
        {
            private byte[] data;
            private int offset;

            public Reader(byte[] data, int offset)
            {
                this.data = data;
                this.offset = offset;
            }

            public void Skip(int count)
            {
                offset += count;
            }

            public short Int16()
            {
                offset += 2;
                return (short)((data[offset - 2] << 8) | data[offset - 1]);
            }

            public int Int32()
            {
                return (Int16() << 16) | (ushort)Int16();
            }

            public string String()
            {
                if (offset + 2 > data.Length)
                {
                    return string.Empty;
                }
                int length = Int16();
                char[] chars = new char[length];
                for (int i = 0; i < length; i++)
                {
                    chars[i] = (char)data[offset + i];
                }
                offset += length;
                return new string(chars);
            }
        }

        class Writer
        {
            private List<byte> data = new List<byte>();

            public int Length
            {
                get { return data.Count; }
            }

            public Writer Byte(byte value)
            {
                data.Add(value);
                return this;
            }

            public Writer Int16(short value)
            {
                return Byte((byte)(value >> 8)).Byte((byte)value);
            }

            public Writer Int32(int value)
            {
                return Int16((short)(value >> 16)).Int16((short)value);
            }

            public Writer UInt64(ulong value)
            {
                return Int32((int)(value >> 32)).Int32((int)value);
            }

            public Writer String(string value)
            {
                Int16((short)value.Length);
                foreach (char c in value)
                {
                    Byte((byte)c);
                }
                return this;
            }

            public Writer Bytes(byte[] value)
            {
                data.AddRange(value);
                return this;
            }

            public byte[] ToArray()
            {
                return data.ToArray();
            }
        }
    }
}
