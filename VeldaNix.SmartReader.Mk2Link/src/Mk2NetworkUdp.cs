/*
 * Carries the protocol over UDP. Sender sends serialized host-to-device frames either as
 * broadcasts or to one device address. Listener binds a local port and receives datagrams
 * asynchronously, splitting each one into frames and parsing them into DeviceToHostBlock objects.
 * It drops repeated MAC/sequence pairs using a per-MAC history that GetInactiveMacAddresses also
 * reads, and hands results to the raw and parsed callbacks on the receive thread. Start must run
 * before anything is received, and Stop closes the socket.
 */
using System;
using System.Net;
using System.Net.Sockets;

using System.Collections.Generic;
using VeldaNix.LibCs;

namespace VeldaNix.SmartReader.Mk2Link
{
    public class Mk2NetworkUdp
    {
        /// <summary>
        /// The Listener binds the host port by default; a Sender sends to the device port by
        /// default.
        /// </summary>
        public const ushort DefaultHostPort = 3997;
        public const ushort DefaultDevicePort = 3998;

        /// <summary>
        /// UdpClient subclass whose SetBroadcast sets options directly on the underlying socket.
        /// </summary>
        private class UdpSender : UdpClient
        {
            internal UdpSender()
                : base()
            {
            }

            internal UdpSender(IPEndPoint ipLocalEndPoint)
                : base(ipLocalEndPoint)
            {
            }

            internal void SetBroadcast()
            {
                var socket = this.Client;
                // Broadcast must be enabled before a datagram can be sent to the broadcast
                // address; DontRoute keeps sends to directly attached networks instead of going
                // through a gateway.
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, 1);
            }
        }

        public class Sender
        {
            private UdpSender udpSender;
            private IPEndPoint ipTarget = null;

            /// <summary>
            /// Broadcast sender: every device listening on the given port of the local segment gets
            /// each frame.
            /// </summary>
            public Sender(ushort UdpPortOnDevice = DefaultDevicePort)
            {
                // Port 0 lets the operating system choose a free local port on any interface.
                udpSender = new UdpSender(
                    new IPEndPoint(IPAddress.Any, 0)
                );
                udpSender.SetBroadcast();

                ipTarget = new IPEndPoint(
                    IPAddress.Broadcast,
                    UdpPortOnDevice
                );
            }

            /// <summary>
            /// Unicast sender aimed at one device; the broadcast options are not set here.
            /// </summary>
            public Sender(IPAddress DeviceAddress, ushort UdpPortOnDevice = DefaultDevicePort)
            {
                udpSender = new UdpSender(
                    new IPEndPoint(IPAddress.Any, 0)
                );

                ipTarget = new IPEndPoint(
                    DeviceAddress,
                    UdpPortOnDevice
                );
            }

            public bool Send(byte[] Frame)
            {
                Logger.Debug("<{0}", BinConvert.ToHex(Frame));
                // A short count is logged and reported as false, while socket exceptions from
                // UdpClient.Send propagate to the caller.
                int sent = udpSender.Send(Frame, Frame.Length, ipTarget);
                if (sent != Frame.Length)
                {
                    Logger.Debug("<Failed {0}", sent);
                    return false;
                }
                return true;
            }

            public bool Send(Mk2Protocol.HostToDeviceBlock Block)
            {
                // Serialize can throw OverflowException when the block does not fit in one frame.
                return Send(Block.Serialize());
            }
        }

        public class Listener
        {
            /// <summary>
            /// Returning false stops parsing of the current datagram, including any frames still
            /// left in it.
            /// </summary>
            public delegate bool FrameReceivedCallback(byte[] Frame);
            public delegate void BlockReceivedCallback(Mk2Protocol.DeviceToHostBlock Block);

            private ushort udpPort;
            private UdpClient udpListener;
            /// <summary>
            /// Written by Start and Stop and read on the receive-callback thread, hence volatile.
            /// </summary>
            private volatile bool running = false;

            public FrameReceivedCallback OnFrameReceived; /* RAW */
            public BlockReceivedCallback OnBlockReceived; /* Parsed */

            /* Duplicate management */
            private object blockHistoryLock = new object();
            /// <summary>
            /// Holds the latest block seen for each MAC address and is read and written only under
            /// blockHistoryLock.
            /// </summary>
            private List<Mk2Protocol.DeviceToHostBlock> blockHistory = new List<Mk2Protocol.DeviceToHostBlock>();
            /// <summary>
            /// When true, blocks marked as duplicates still reach OnBlockReceived.
            /// </summary>
            public bool ShowDuplicates = false;

            #region Construction destruction

            /// <summary>
            /// Only records the port; nothing is bound until Start.
            /// </summary>
            public Listener(ushort LocalUdpPort = DefaultHostPort)
            {
                this.udpPort = LocalUdpPort;
            }

            ~Listener()
            {
                if (udpListener != null)
                {
                    udpListener.Close();
                    udpListener = null;
                }
            }

            #endregion

            #region UDP Reception

            /// <summary>
            /// Deserialize hands back, through Frame, the bytes after the first frame's declared
            /// length. The loop therefore walks a datagram that holds several concatenated frames.
            /// A frame rejected after its length is read, for example on a bad CRC, still lets the
            /// frames after it be parsed.
            /// </summary>
            protected void HandleIncomingFrame(IPEndPoint Endpoint, byte[] Frame)
            {
                while ((Frame != null) && (Frame.Length > 0))
                {
                    bool parsing_allowed = true;

                    /* Try raw callback first */
                    if (OnFrameReceived != null)
                    {
                        try
                        {
                            // If the callback throws, parsing_allowed stays true and the frame is
                            // still parsed.
                            parsing_allowed = OnFrameReceived(Frame);
                        }
                        catch (Exception ex)
                        {
                            Logger.Trace("Exception in OnFrameReceived callback");
                            Logger.Trace(ex.Message);
                        }

                    }

                    if (!parsing_allowed)
                        break;

                    Mk2Protocol.DeviceToHostBlock block = Mk2Protocol.DeviceToHostBlock.Deserialize(Mk2Protocol.EChannel.NetworkUdp, Endpoint, Frame, out Frame);
                    if (block != null)
                    {
                        lock (blockHistoryLock)
                        {
                            // Locked because GetInactiveMacAddresses reads the same list from
                            // another thread.
                            block.DuplicateAnalysis(ref blockHistory);
                        }

                        // Blocks lacking a MAC address or a sequence are never marked as
                        // duplicates, so they always pass.
                        if (!block.IsDuplicate || ShowDuplicates)
                        {

                            if (OnBlockReceived != null)
                            {
                                try
                                {
                                    OnBlockReceived(block);
                                }
                                catch (Exception ex)
                                {
                                    Logger.Trace("Exception in OnBlockReceived callback");
                                    Logger.Trace(ex.Message);
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Runs on an I/O completion thread: it finishes the pending receive, handles the
            /// datagram, then queues the next receive.
            /// </summary>
            private void onIncomingFrame(IAsyncResult ar)
            {
                if (running)
                {
                    // An error while receiving or handling a datagram is traced and skipped, so the
                    // receive is re-armed below.
                    try
                    {
                        // Only a placeholder; EndReceive overwrites it with the sender's address.
                        IPEndPoint endpoint = new IPEndPoint(IPAddress.Any, udpPort);
                        byte[] buffer = udpListener.EndReceive(ar, ref endpoint);
                        Logger.Debug(endpoint.Address.ToString() + ">" + BinConvert.ToHex(buffer));

                        HandleIncomingFrame(endpoint, buffer);
                    }
                    catch (ObjectDisposedException)
                    {
                        // A receive still pending when Stop closed its client ends here; a client
                        // started since then has its own receive.
                        return;
                    }
                    catch (Exception ex)
                    {
                        Logger.Trace(ex.Message);
                    }

                    try
                    {
                        // If re-arming throws, no receive remains pending and no further datagrams
                        // are handled until Start runs again.
                        udpListener.BeginReceive(new AsyncCallback(onIncomingFrame), null);
                    }
                    catch { }
                }
            }

            public bool Start()
            {
                try
                {
                    // Set before BeginReceive so a receive that completes at once is not ignored
                    // by onIncomingFrame.
                    running = true;
                    udpListener = new UdpClient(udpPort);
                    udpListener.BeginReceive(new AsyncCallback(onIncomingFrame), null);
                    return true;
                }
                catch (Exception ex)
                {
                    // Binding fails, for instance, when the port is already in use; the failure is
                    // logged and reported as false.
                    running = false;
                    Logger.Trace(ex.Message);
                    return false;
                }
            }

            public void Stop()
            {
                // Cleared before closing, so a pending receive that completes afterwards skips
                // handling and does not re-arm.
                running = false;
                if (udpListener != null)
                {
                    udpListener.Close();
                    udpListener = null;
                }
            }

            #endregion

            /// <summary>
            /// Lists MACs whose stored block is older than the grace period; a block stored 45 s
            /// ago falls before the threshold now−30 s, so its MAC is returned. Duplicates do not
            /// refresh the stored block and entries are never removed, so a MAC keeps being listed
            /// until a block with a new sequence arrives.
            /// </summary>
            public ulong[] GetInactiveMacAddresses(int GracePeriodSec = 30)
            {
                DateTime threshold = DateTime.Now.AddSeconds(0 - GracePeriodSec);

                List<ulong> result = new List<ulong>();
                lock (blockHistoryLock)
                {
                    foreach (Mk2Protocol.DeviceToHostBlock item in blockHistory)
                    {
                        if (item.When < threshold)
                            result.Add(item.MacAddress);
                    }
                }

                return result.ToArray();
            }
        }
    }
}
