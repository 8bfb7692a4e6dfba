/*
 * Runs one TCP client connection. Connect waits on an event until the asynchronous connect
 * succeeds or times out, and then SetConnectOk starts a receive loop whose completions arrive on
 * other threads. ReceiveState rebuilds frames from their 4-byte length prefix, drops the 24-byte
 * frame header and queues each body under receiveLock. Update, called by the application, takes
 * the same lock and sends each queued response through HandleResponse to the per-code callbacks or
 * the default one. SendRequest puts a serialized message behind a 24-byte header carrying the
 * static DialogId and Uid, and sends it synchronously.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using XUtility;

namespace XSocketClient
{
    public class TCPWraper : INet
    {
        private Socket socket;

        /// <summary>
        /// Written into every frame header and several message bodies; Login and Register replies
        /// replace it.
        /// </summary>
        public static ulong Uid = 99999999L;

        /// <summary>
        /// Sent in every frame header; it stays -1 until a Login or Register reply sets it.
        /// </summary>
        public static int DialogId = -1;

        private SocketAsyncEventArgs sendSocketAsynEvnetArgs;
        private SocketAsyncEventArgs receiveSocketAsynEvnetArgs;

        /// <summary>
        /// Guards receiveState and its queue between the socket's completion threads and Update,
        /// and also guards the socket swap in ConnectASyn.
        /// </summary>
        private object receiveLock = new object();


        /// <summary>
        /// Holds, for each message code, every callback registered for it. Entries are added by
        /// RegisterResponse and not removed anywhere in this class.
        /// </summary>
        private Dictionary<short,List<CustomerAction<int,short,NetworkVOBase> >> responseCallback;
        private CustomerAction<int, short, NetworkVOBase> defaultResponeCallback;
        private CustomerAction<bool> connectStatus;

        /// <summary>
        /// Set to true by SetConnectOk and to false by Disconnect or a connect timeout. Connected
        /// also requires the socket to report itself connected.
        /// </summary>
        private bool connected;

        private LogWraper log;

        public TCPWraper()
        {
            log = LogWraper.GetLog<TCPWraper>();
        }

        public bool Connected
        {
            // The flag is tested first, so before any connect the null socket is never read.
            get { return connected&&socket.Connected; }
        }

        /// <summary>
        /// 连接
        /// </summary>
        /// <param name="ip">ip</param>
        /// <param name="port">端口</param>
        /// <returns></returns>
        public bool Connect(string ip, int port)
        {
            // Waits up to 2000 ms inside ConnectASyn, then returns whatever flag SetConnectOk or
            // the timeout branch left behind.
            ConnectASyn(ip, port,2000);
            return connected;
        }

        /// <summary>
        /// 断开连接
        /// </summary>
        /// <returns></returns>
        public bool Disconnect()
        {


            if (socket == null)
            {
                return true;
            }
            try
            {
                // Closing the socket ends the pending receive, whose completion may then run
                // HandReceive with an error.
                socket.Close();
                // Its receive may still be finishing: the next connection gets new receive args.
                receiveSocketAsynEvnetArgs = null;
                connected = false;
            }
            catch (Exception e)
            {
                log.LogError(e.Message);
                // A failing Close returns false before the status callback, so listeners are not
                // told of the disconnect.
                return false;
            }
            if (connectStatus != null)
            {
                connectStatus(false);
            }
            return true;
        }


        /// <summary>
        /// 发送
        /// </summary>
        /// <param name="code"></param>
        /// <param name="data"></param>
        public bool SendRequest(int code, IDataWraper data)
        {
            if (data == null||socket==null)
            {
                return false;
            }
            CustomerArray<byte> body = data.Serialization();
            if ( body==null)
            {
                return false;
            }
            CustomerArray<byte> buf=new CustomerArray<byte>();
            // Raises the write limit to the whole 2048-byte buffer so the header and body writes
            // pass BitConvert's checks.
            buf.Length =GlobalConstantNet.BufferMaxSize;

            int count = 0;
            // The frame header is 24 bytes: total length (4, counting the header itself), a short
            // 1 (2), an int 2 (4), DialogId (4), Uid (8) and two single bytes (1 + 1). A 45-byte
            // login body goes out as a 69-byte frame whose first four bytes read 69.
            count += BitConvert.MemoryCopy(24+ body.Length, ref buf, count);
            count += BitConvert.MemoryCopy((short)1, ref buf, count);
            count += BitConvert.MemoryCopy(2, ref buf, count);
            count += BitConvert.MemoryCopy(DialogId, ref buf, count);
            count += BitConvert.MemoryCopy(Uid,ref buf,count);
            // Casting to char selects the one-byte overload, which writes the low 8 bits.
            count += BitConvert.MemoryCopy((char)5, ref buf, count);
            count += BitConvert.MemoryCopy((char)0,  ref buf, count);

            for (int i = 0; i < body.Length; i++)
            {
                buf[count + i] = body[i];
            }
            count += body.Length;
           
            // When the flag is false, the frame is built but not sent, and the method still
            // returns true.
            if (connected)
            {
                try
                {
                    // SetConnectOk creates the send args, so this tests that a connection was set
                    // up. The frame itself goes out through the blocking Socket.Send.
                    if (sendSocketAsynEvnetArgs == null)
                    {
                        return false;
                    }
                    socket.Send(buf.Data, 0, count, SocketFlags.None);
                }
                catch (Exception e)
                {
                   log.LogError(e.Message);
                   return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 处理事件
        /// </summary>
        /// <param name="code"></param>
        /// <param name="data"></param>
        public void HandleEvent(short code, byte[] data)
        {
        }

        /// <summary>
        /// 处理响应
        /// </summary>
        /// <param name="returnCode"></param>
        /// <param name="code"></param>
        /// <param name="data"></param>
        public void HandleResponse(int returnCode, short code, byte[] data)
        {
            // Picks the message class by code and fills it from the body, starting at its
            // NetworkVOBase header. An unknown code leaves vo null, and the callbacks still run
            // with null.
            NetworkVOBase vo = null;
            switch (code)
            {
                case GlobalConstantNet.CodeRegister :
                    // Every reply overwrites the static PlayerID from its header. Login and
                    // Register replies also set Uid and DialogId, and all of this happens before
                    // any callback runs.
                    vo = NetworkVOBase.GetVO<Register>(data, 0);
                    break;
                case GlobalConstantNet.Codelogin :
                    vo = NetworkVOBase.GetVO<Login>(data, 0);
                    break;
                case GlobalConstantNet.CodeUpdateScore:
                    vo = NetworkVOBase.GetVO<Score>(data, 0);
                    break;
                case GlobalConstantNet.CodeGetRank :
                    vo = NetworkVOBase.GetVO<Charts>(data, 0);
                    break;
                case GlobalConstantNet.CodeSignIn :
                    vo = NetworkVOBase.GetVO<SignIn>(data, 0);
                    break;
                case GlobalConstantNet.CodeGetSignInInfo :
                    vo = NetworkVOBase.GetVO<GetSigninInfo>(data, 0);
                    break;
                case GlobalConstantNet.CodeShare :
                    vo = NetworkVOBase.GetVO<Share>(data, 0);
                    break;
            }
            // A code with a registered list bypasses the default callback entirely.
            if (responseCallback != null && responseCallback.ContainsKey(code))
            {
                
                // The count is taken before the loop, so a callback that registers another one for
                // the same code adds it for the next reply only.
                for (int i = 0, max = responseCallback[code].Count; i < max; i++)
                {
                    responseCallback[code][i](returnCode, code, vo);
                }
            }
            else if (defaultResponeCallback != null)
            { 
                defaultResponeCallback(returnCode, code, vo);
            } 
        }

        public void Update()
        {
            // Holding receiveLock while the handlers run keeps HandReceive from adding bodies
            // mid-loop. It also makes the receive side wait until every callback returns.
            lock (receiveLock)
            {
               if (receiveState == null||receiveState.receiveBuff.Count<1)
               {
                   return;
               }
                int offset = 0;
                short messageCode,messageType, returnCode;
                for (int i = 0, max = receiveState.receiveBuff.Count; i < max; i++)
                {
                    // A body starts with the NetworkVOBase header, so its first two shorts are
                    // MsgID and MsgType.
                    messageCode = BitConvert.GetInt16(receiveState.receiveBuff[i], ref offset);
                    messageType=BitConvert.GetInt16(receiveState.receiveBuff[i], ref offset);
                    // Events go to HandleEvent and responses to HandleResponse. Bodies of any
                    // other type, including requests, are dropped when the queue is cleared.
                    if (messageType==GlobalConstantNet.MsgEvnet)
                    {
                        HandleEvent(messageCode,receiveState.receiveBuff[i]);
                    }
                    else if (messageType==GlobalConstantNet.MsgResponse)
                    {
                        // ReturnCode follows the 18-byte NetworkVOBase header (2 + 2 + 4 + 1 + 1 +
                        // 4 + 4), so it is read at offset 18.
                        offset = 18;
                        returnCode = BitConvert.GetInt16(receiveState.receiveBuff[i], ref offset);
                        HandleResponse(returnCode,messageCode,receiveState.receiveBuff[i]);
                    }
                    // Each body is its own array, so reading restarts at 0 for the next one.
                    offset = 0;
                }
                // Everything queued is handled once; data that arrives later waits for the next
                // Update.
                receiveState.receiveBuff.Clear();
            }
        }

        /// <summary>
        /// 注册响应处理
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="code"></param>
        public void RegisterResponse(CustomerAction<int, short,NetworkVOBase> callback, short code)
        {
            if (callback==null)
            {
                return;
            }
            // The dictionary is created on the first registration.
            if (responseCallback == null)
            {
                responseCallback=new Dictionary<short, List<CustomerAction<int, short,NetworkVOBase>>>();
            }
            if (!responseCallback.ContainsKey(code))
            {
                responseCallback.Add(code,new List<CustomerAction<int, short,NetworkVOBase>>());
            }
            // Contains keeps a single copy of an equal callback, so it is not called twice for one
            // reply.
            if (responseCallback[code].Contains(callback))
            {
                return ;
            }
            responseCallback[code].Add(callback);
        }

        /// <summary>
        /// 注册默认响应处理
        /// </summary>
        /// <param name="callback"></param>
        public void RegisterResponse(CustomerAction<int, short, NetworkVOBase> callback)
        {
            // Replaces any previous default; passing null removes it.
            defaultResponeCallback = callback;
        }

        /// <summary>
        /// 注册网络连接的状态改变
        /// </summary>
        /// <param name="status"></param>
        public void RegisterConnectStatus(CustomerAction<bool> status)
        {
            // Replaces any previous listener. It runs on whichever thread connects or disconnects.
            connectStatus = status;
        }

        /// <summary>
        /// 异步接受处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void HandReceive(object sender, SocketAsyncEventArgs e)
        {
            lock (receiveLock)
            {
                if (e.SocketError == SocketError.Success)
                {
                    if (e.BytesTransferred > 0)
                    {
                        // ReceiveData reads from Buff, so pointing it at the args' buffer lets it
                        // parse the received bytes in place, starting at e.Offset.
                        receiveState.Buff = e.Buffer;
                        receiveState.ReceiveData(e.BytesTransferred,e.Offset);
                        // Re-arms the same args for the next chunk. A false return means the
                        // receive already completed and Completed will not be raised, so it is
                        // handled here by recursion, still inside the reentrant lock.
                        if (!receiveState.WorkSocket.ReceiveAsync(receiveSocketAsynEvnetArgs))
                        {
                            HandReceive(sender, e);
                        }
                    }
                    else if (sender == socket)
                    {
                        // The server closed the connection.
                        Disconnect();
                    }
                }
                else if (sender == socket)
                {
                    // Not for the receive of a socket Disconnect closed: it must not close a new connection.
                    Disconnect();
                }
            }

        }

        /// <summary>
        /// 同步连接
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        private bool ConnectSyn(string ip, int port)
        {
            IPEndPoint point = new IPEndPoint(IPAddress.Parse(ip),port);
            //创建socket (a socket closed by Disconnect cannot connect again)
            if (socket == null || !socket.Connected)
            {
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            }

            SocketAsyncEventArgs connectEventArgs = new SocketAsyncEventArgs();
            connectEventArgs.RemoteEndPoint = point;
            connectEventArgs.Completed+=(sender, e) =>
            {
                if (e.SocketError == SocketError.Success)
                {
                    SetConnectOk();
                }
            };
            // false: completed at once, and Completed is not raised
            if (!socket.ConnectAsync(connectEventArgs) && connectEventArgs.SocketError == SocketError.Success)
            {
                SetConnectOk();
            }
            // Returns true at once, before the connect finishes. SetConnectOk later runs on the
            // completion thread, and a failed connect sets no flag and raises no status callback.
            return true;
        }

        /// <summary>
        /// 异步连接
        /// </summary>
        /// <param name="ip">ip</param>
        /// <param name="port">端口</param>
        /// <param name="timeOut">超时时间 毫秒</param>
        private void ConnectASyn(string ip,int port,int timeOut)
        {
            // The event is static and shared, so it is cleared first; otherwise a Set left by an
            // earlier attempt would end this wait at once.
            mClientDone.Reset();
            IPEndPoint point = new IPEndPoint(IPAddress.Parse(ip), port);
            //创建socket (a socket closed by Disconnect cannot connect again; not while a receive of
            // the old one is deciding whether to disconnect)
            lock (receiveLock)
            {
                if (socket == null || !socket.Connected)
                {
                    socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                }
            }

            SocketAsyncEventArgs connectEventArgs = new SocketAsyncEventArgs();
            connectEventArgs.RemoteEndPoint = point;
            connectEventArgs.Completed += (sender, e) =>
            {
                // Only success sets the event. A refused connect leaves it unset, so the wait
                // below runs the full timeout and ends in the timeout branch.
                if (e.SocketError == SocketError.Success)
                {
                    mClientDone.Set();
                }
            };
            // false: completed at once, and Completed is not raised
            if (!socket.ConnectAsync(connectEventArgs) && connectEventArgs.SocketError == SocketError.Success)
            {
                mClientDone.Set();
            }
            // A connect that completes after the timeout only sets the event, and the next
            // attempt's Reset clears it again.
            if (mClientDone.WaitOne(timeOut))
            {
                // Runs on the calling thread, so the receive loop is started before Connect
                // returns.
                SetConnectOk();
            }
            else
            {
                if (connectStatus != null)
                {
                    connectStatus(false);
                }
                connected = false;
                log.LogError("Connect timeout!");
            }
        }

        private void ConnectCallback(IAsyncResult ar)
        {
            
        }

        /// <summary>
        /// 可安全接收数据
        /// </summary>
        private void SetConnectOk()
        {
            connected = true;
            // A fresh ReceiveState discards any partly assembled frame and any queued bodies from
            // a previous connection.
            receiveState=new ReceiveState();
            if (socket != null)
            {
                receiveState.WorkSocket = socket;
                // Receive args are built once per connection, since Disconnect clears them. They
                // own a 2048-byte buffer and route completions to HandReceive.
                if (receiveSocketAsynEvnetArgs == null)
                {
                    receiveSocketAsynEvnetArgs = new SocketAsyncEventArgs()
                    {
                        RemoteEndPoint = socket.RemoteEndPoint,
                    };
                    receiveSocketAsynEvnetArgs.SetBuffer(new byte[GlobalConstantNet.BufferMaxSize], 0, GlobalConstantNet.BufferMaxSize);
                    receiveSocketAsynEvnetArgs.Completed += HandReceive;
                }
                // Starts the receive loop. A synchronous completion does not raise Completed, so
                // it is handled here directly.
                if (!socket.ReceiveAsync(receiveSocketAsynEvnetArgs))
                {
                    HandReceive(socket, receiveSocketAsynEvnetArgs);
                }

                // Disconnect leaves the send args in place, so they are kept across reconnects.
                if (sendSocketAsynEvnetArgs == null)
                {
                    sendSocketAsynEvnetArgs = new SocketAsyncEventArgs()
                    {
                        RemoteEndPoint = socket.RemoteEndPoint,
                    };
                    sendSocketAsynEvnetArgs.Completed += (sender, e) =>
                    {
                        if (e.SocketError != SocketError.Success)
                        {
                            log.LogError("Send error!");
                            Disconnect();
                        }
                    };
                    sendSocketAsynEvnetArgs.UserToken = null;
                }
            }
            
            if (connectStatus != null)
            {
                // Listeners hear true only after the receive loop has started.
                connectStatus(true);
            }
        }

        private ReceiveState receiveState;

        private class ReceiveState
        {
            /// <summary>
            /// Holds the bytes of the frame being assembled, header included; it is null between
            /// frames.
            /// </summary>
            private List<byte> data; 
            /// <summary>
            /// Total frame length from its 4-byte prefix, counting the 24-byte header.
            /// </summary>
            private int dataLength ;
            public List<byte[]> receiveBuff;

            /// <summary>
            /// Number of bytes of the current frame collected so far; 0 means the next byte starts
            /// a new frame.
            /// </summary>
            private int index = 0;

            public byte[] Buff;
            public Socket WorkSocket;

            public ReceiveState()
            {
                Buff=new byte[GlobalConstantNet.BufferMaxSize];
                receiveBuff=new List<byte[]>();
            }

            /// <summary>
            /// 接受
            /// </summary>
            /// <param name="count">字节数</param>
            /// <param name="offset">索引值</param>
            public void ReceiveData(int count, int offset)
            {
                if (count < 1)
                {
                    return ;
                }
                if (index == 0)
                {
                    int start = offset;
                    // The prefix is the whole frame length as SendRequest writes it. A value below
                    // 24 cannot hold the header, so the rest of this chunk is discarded.
                    dataLength = BitConvert.GetInt32(Buff, ref offset);
                    if (dataLength < 24)
                    {
                        index = 0;
                        data = null;
                        return;
                    }
                    // The frame continues in a later chunk, so all count bytes are kept and the
                    // method waits.
                    if (dataLength > count)
                    {
                        data = new List<byte>(Math.Min(dataLength, GlobalConstantNet.BufferMaxSize));
                        for (int i = 0; i < count; i++)
                        {
                            data.Add(Buff[start + i]);
                        }
                        index = count;
                    }
                    else
                    {
                        // The whole frame is in this chunk: it is queued, then whatever follows it
                        // in the same chunk is parsed. For a 100-byte chunk starting with a
                        // 69-byte frame, the recursion sees 31 bytes at offset 69.
                        data = new List<byte>(Math.Min(dataLength, GlobalConstantNet.BufferMaxSize));
                        for (int i = 0; i < dataLength; i++)
                        {
                            data.Add(Buff[start + i]);
                        }
                        HandData(data,dataLength);
                        index = 0;
                        data = null;
                        ReceiveData(count - dataLength, start + dataLength);
                    }
                }
                else if(data.Count+count>=dataLength)
                {
                    // To finish a frame, only dataLength - data.Count more bytes belong to it.
                    // Continuing the example, with 31 bytes kept, a 50-byte chunk gives 38 bytes
                    // to this frame and passes the last 12 to a new one.
                    int copied=0;
                    index = dataLength-data.Count;
                    for (; copied < index; copied++)
                    {
                         data.Add(Buff[offset + copied]);
                    }
                    HandData(data,dataLength);
                    index = 0;
                    data = null;
                    if (count - copied > 0)
                    {
                        ReceiveData(count - copied, offset + copied);
                    }
                }
                else
                {
                    // The frame is still short of dataLength, so the whole chunk is appended.
                    for (int i = 0; i < count; i++)
                    {
                        data.Add(Buff[offset + i]);
                    }
                    index += count;
                }
            }

            /// <summary>
            /// 处理消息
            /// </summary>
            private void HandData(List<byte> value,int count)
            {
                // Only a frame with exactly dataLength bytes is queued.
                if (value == null || value.Count != count)
                {
                    return;
                }
                // The 24-byte frame header is dropped, so queued bodies begin with the
                // NetworkVOBase header; a 69-byte frame yields a 45-byte body.
                byte[] buff = new byte[count-24];
                for (int i = 0, max = count - 24; i < max; i++)
                {
                     buff[i] = value[i + 24];
                }
                receiveBuff.Add(buff);
            }
        }

        #region 异步连接

        /// <summary>
        /// Static, so all TCPWraper instances share one connect event.
        /// </summary>
        private static ManualResetEvent mClientDone = new ManualResetEvent(false);

        #endregion

    }
}
