/*
 * Defines the request and reply layout for each message code. Every class fixes its header fields
 * in its constructor and appends its body after the 18-byte NetworkVOBase header in Serialization.
 * In Deserialization it reads a reply as that header, a 2-byte ReturnCode and the class's own
 * fields. Login and Register replies also set the static TCPWraper.Uid and TCPWraper.DialogId,
 * which later requests write into their frames and bodies. Read layouts differ from write layouts,
 * because a class's request fields and reply fields are not the same.
 */
using System;
using System.Collections.Generic;

namespace XSocketClient
{
    public class Login : NetworkVOBase
    {

        public string Name;
        public string Password;
        public short ReturnCode;

        public Login()
        {
            MsgID = GlobalConstantNet.Codelogin;
           
        }

        public Login(string name, string pwd):this()
        {
            MsgID = GlobalConstantNet.Codelogin;
            MsgType = GlobalConstantNet.MsgRequest;
            MsgSeq = 111;
            SourceType = 0;
            DestType = 1;
            RoomID = 0;
            
            Name = name;
            Password = pwd;
        }

        public override CustomerArray<byte> Serialization()
        {
            CustomerArray<byte> ret = base.Serialization();
            if (ret==null)
            {
                 return null;
            }
            int count = ret.Length;
            // Raises the write limit 256 bytes past the header so BitConvert's bounds checks
            // accept the body. Length is trimmed back to what was actually written after the
            // writes.
            ret.Length += 256;

            // The body is the Uid in 8 bytes, two 4-byte zeros, then name and password, each with
            // a 2-byte length. For "bob" and "1234" that is 18 + 8 + 4 + 4 + 5 + 6 = 45 bytes.
            count += BitConvert.MemoryCopy(TCPWraper.Uid, ref ret, count);
            // A literal 0 picks the int overload, so each of these writes 4 bytes.
            count += BitConvert.MemoryCopy(0, ref ret, count);
            count += BitConvert.MemoryCopy(0, ref ret, count);
            count += BitConvert.MemoryCopy(Name, ref ret, count);
            count += BitConvert.MemoryCopy(Password, ref ret, count);
            ret.Length = count;
            return ret;
        }

        public override int Deserialization(byte[] val, int offset)
        {
            int index = base.Deserialization(val, offset);
            ReturnCode = BitConvert.GetInt16(val,ref index);
            // The Uid goes into the static TCPWraper.Uid, so every later frame, and every body
            // that carries a Uid, uses the value from this reply.
            TCPWraper.Uid = BitConvert.GetUInt64(val,ref  index);
            PlayerID = BitConvert.GetInt32(val, ref index);
            // PlayerID is static on NetworkVOBase, so the id read here becomes the player id in
            // every later request header and, through DialogId, in every later frame header.
            TCPWraper.DialogId = PlayerID;
            return index;
        }
    }

    public class Register : NetworkVOBase
    {
        public string Name;
        public string Password;
        public short ReturnCode;

        public Register()
        {
            MsgID =GlobalConstantNet.CodeRegister;
            MsgType = GlobalConstantNet.MsgRequest;
        }

        public Register(string name, string pwd):this()
        {
            MsgID = GlobalConstantNet.CodeRegister;
            MsgType = GlobalConstantNet.MsgRequest;
            MsgSeq = 111;
            SourceType = 0;
            DestType = 1;
            RoomID = 0;

            Name = name;
            Password = pwd;
        }

        public override CustomerArray<byte> Serialization()
        {
            CustomerArray<byte> ret = base.Serialization();
            if (ret == null)
            {
                return null;
            }
            int count = ret.Length;
            ret.Length += 256;

            // Register's body has no Uid: only name and password, each as a 2-byte length followed
            // by one byte per char.
            count += BitConvert.MemoryCopy(Name, ref ret, count);
            count += BitConvert.MemoryCopy(Password, ref ret, count);
            ret.Length = count;
            return ret;
        }

        public override int Deserialization(byte[] val, int offset)
        {
            int index = base.Deserialization(val, offset);
            ReturnCode = BitConvert.GetInt16(val, ref index);
            TCPWraper.Uid = BitConvert.GetUInt64(val, ref  index);
            // Register reads no player id of its own, so PlayerID here is the one
            // base.Deserialization just read from the reply header.
            TCPWraper.DialogId = PlayerID;

            return index;
        }
    }

    public class Score : NetworkVOBase
    {
        public short ScoreType;
        public int Num;
        public short ReturnCode;
        public Score()
        {
            MsgID = GlobalConstantNet.CodeUpdateScore;
            MsgType = GlobalConstantNet.MsgRequest;
            MsgSeq = 111;
            SourceType = 0;
            DestType = 4;
            RoomID = 0;
        }

        public override CustomerArray<byte> Serialization()
        {
            CustomerArray<byte> ret = base.Serialization();
            if (ret == null)
            {
                return null;
            }
            int count = ret.Length;
            ret.Length += 256;

            // The body is Uid, ScoreType and Num (8 + 2 + 4 bytes), making the request 32 bytes
            // with the header.
            count += BitConvert.MemoryCopy(TCPWraper.Uid, ref ret, count);
            count += BitConvert.MemoryCopy(ScoreType, ref ret, count);
            count += BitConvert.MemoryCopy(Num, ref ret, count);
            ret.Length = count;
            return ret;
        }

        public override int Deserialization(byte[] val, int offset)
        {
            int index = base.Deserialization(val, offset);
            // Only ReturnCode is read from the reply.
            ReturnCode = BitConvert.GetInt16(val, ref  index);
            return index;
        }
    }

    public class Charts:NetworkVOBase
    {
        public short ScoreType ;
        /// <summary>
        /// Filled only by Deserialization; it stays null on a request object.
        /// </summary>
        public List<RankInfo> Rank ;
        public short ReturnCode;

        public Charts()
        {
            MsgID = GlobalConstantNet.CodeGetRank;
            MsgType = GlobalConstantNet.MsgRequest;
            MsgSeq = 111;
            SourceType = 0;
            DestType = 4;
            RoomID = 0;
        }


        public override CustomerArray<byte> Serialization()
        {
            CustomerArray<byte> ret = base.Serialization();
            if (ret == null)
            {
                return null;
            }
            int count = ret.Length;
            ret.Length += 256;

            count += BitConvert.MemoryCopy(TCPWraper.Uid, ref ret, count);
            count += BitConvert.MemoryCopy(ScoreType, ref ret, count);
            ret.Length = count;
            return ret;

        }

        public override int Deserialization(byte[] val, int offset)
        {
            int index = base.Deserialization(val, offset);
            ReturnCode = BitConvert.GetInt16(val,ref index);
            // Skips 8 bytes after ReturnCode without reading them; SignIn and GetSigninInfo skip
            // the same span.
            index = index + 8;

            ScoreType = BitConvert.GetInt16(val, ref  index);
            Rank = new List<RankInfo>();
            RankInfo info;
            // This is the entry count from the reply; zero or a negative count gives an empty Rank
            // list.
            int count = BitConvert.GetInt16(val, ref  index);

            // Each entry is a 2-byte rank, an 8-byte Uid, a 4-byte score and a length-prefixed
            // account, so an entry with a 5-char account takes 21 bytes. If the buffer runs out,
            // the readers return 0 or null without advancing, so the remaining entries come out
            // empty instead of throwing.
            for (int i = 0; i <count ; i++)
            {
                 info=new RankInfo();
                info.Rank = BitConvert.GetInt16(val, ref  index);
                info.Uid = BitConvert.GetUInt64(val, ref  index);
                info.ScoreNum = BitConvert.GetInt32(val,ref  index);
                info.Account = BitConvert.GetString(val,ref  index);
                Rank.Add(info);
            }
            return index;
        }

        public class RankInfo
        {
            public short Rank;
            public UInt64 Uid;
            public int ScoreNum;
            public string Account;
        }
    }

    public class SignIn:NetworkVOBase
    {
        public short ReturnCode;

        public int Count;

        public SignIn()
        {
            MsgID = GlobalConstantNet.CodeSignIn;
            MsgType = GlobalConstantNet.MsgRequest;
            MsgSeq = 111;
            SourceType = 0;
            DestType = 4;
            RoomID = 0;
        }

        public override CustomerArray<byte> Serialization()
        {
             CustomerArray<byte> ret = base.Serialization();
            if (ret == null)
            {
                return null;
            }
            int count = ret.Length;
            ret.Length += 256;

            // The request body is only the 8-byte Uid, 26 bytes in all with the header.
            count += BitConvert.MemoryCopy(TCPWraper.Uid, ref ret, count);
            ret.Length = count;
            return ret;
        }

        public override int Deserialization(byte[] val, int offset)
        {
            int index = base.Deserialization(val, offset);
            ReturnCode = BitConvert.GetInt16(val, ref index);
            index = index + 8;
            // Count follows the same 8 skipped bytes as in Charts.
            Count = BitConvert.GetInt32(val, ref index);

            return index;
        }
    }

    public class Share:NetworkVOBase
    {
        public int ShareType;
        public short ReturnCode;

        public Share()
        {
            MsgID = GlobalConstantNet.CodeShare;
            MsgType = GlobalConstantNet.MsgRequest;
            MsgSeq = 111;
            SourceType = 0;
            DestType = 4;
            RoomID = 0;
        }

        public override CustomerArray<byte> Serialization()
        {
            CustomerArray<byte> ret = base.Serialization();
            if (ret == null)
            {
                return null;
            }
            int count = ret.Length;
            ret.Length += 256;

            count += BitConvert.MemoryCopy(TCPWraper.Uid, ref ret, count);
            count += BitConvert.MemoryCopy(ShareType, ref ret, count);
            ret.Length = count;
            return ret;
        }

        public override int Deserialization(byte[] val, int offset)
        {
            int index = base.Deserialization(val, offset);
            ReturnCode = BitConvert.GetInt16(val, ref index);
            return index;
        }
    }

    public class PingWraper
    {

    }

    public class GetSigninInfo : NetworkVOBase
    {
        public short ReturnCode;

        public int Count;

        public UInt64 Uid;

        public bool IsCanSign;
        public GetSigninInfo()
        {
            MsgID = GlobalConstantNet.CodeGetSignInInfo;
            MsgType = GlobalConstantNet.MsgRequest;
            MsgSeq = 111;
            SourceType = 0;
            DestType = 4;
            RoomID = 0;
        }

        public override CustomerArray<byte> Serialization()
        {
            CustomerArray<byte> ret = base.Serialization();
            if (ret == null)
            {
                return null;
            }
            int count = ret.Length;
            ret.Length += 256;

            count += BitConvert.MemoryCopy(TCPWraper.Uid, ref ret, count);
            ret.Length = count;
            return ret;
        }

        public override int Deserialization(byte[] val, int offset)
        {
            int index = base.Deserialization(val, offset);
            ReturnCode = BitConvert.GetInt16(val, ref index);
            index = index + 8;
            Count = BitConvert.GetInt32(val, ref index);
            // Any non-zero 4-byte value sets IsCanSign; the offset moves past it either way.
            if (BitConvert.GetInt32(val, ref index) == 0)
            {
                IsCanSign = false;
            }
            else
            {
                IsCanSign = true;
            }
            return index;
        }
   }
}
