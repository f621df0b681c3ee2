/*
 * Keeps one TCP link to the battle server, carrying newline-ended UTF-8 text lines that PacketWire
 * turns into packets and back. InitTCPSocket first tears down any earlier link, then connects and
 * starts a background reader that queues parsed packets under a lock. Update drains that queue on
 * the main thread and reports a remote close only once the queue is empty. Each reader thread
 * keeps its own client, so a thread left from a replaced or closed link can neither queue packets
 * nor raise the close flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// The TCP connection to the battle server. Packets are read on their own thread and handed to the
/// main thread in Update as the "OnPacket" event; "NetworkClose" when the link drops.
/// </summary>
public class NetworkManager : Singleton<NetworkManager>
{
    public static bool IsConnected;

    TcpClient _client;
    StreamWriter _writer;
    readonly Queue<SCPacket> _received = new Queue<SCPacket>();
    bool _closed;

    public void InitTCPSocket(Action<bool> callback)
    {
        // Closing first clears _client, so an older reader thread stops counting as current.
        OnLocalDisconnected();
        try
        {
            _client = new TcpClient(AuthConfig.DEFAULT_GAME_SRV_ADDR, AuthConfig.DEFAULT_GAME_SRV_PORT);
        }
        catch (SocketException e)
        {
            Debug.Log("Game server connection failed: " + e.Message);
            _client = null;
            callback(false);
            return;
        }
        NetworkStream stream = _client.GetStream();
        _writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
        IsConnected = true;
        TcpClient client = _client;
        new Thread(() => ReadLoop(client, new StreamReader(stream, Encoding.UTF8))) { IsBackground = true }.Start();
        callback(true);
    }

    void ReadLoop(TcpClient client, StreamReader reader)
    {
        try
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                SCPacket packet = PacketWire.Read(line);
                // Packets read from a link that is no longer current are dropped here.
                lock (_received)
                    if (client == _client) _received.Enqueue(packet);
            }
        }
        catch (IOException) { }
        catch (ObjectDisposedException) { }
        // Reached at end of stream or on a read error; only the current link raises the close
        // flag.
        lock (_received)
            if (client == _client) _closed = true;
    }

    void Update()
    {
        while (true)
        {
            SCPacket packet = null;
            bool closed = false;
            // Every queued packet is handed out before a pending close, and the loop runs until
            // the queue is empty.
            lock (_received)
            {
                if (_received.Count > 0) packet = _received.Dequeue();
                else if (_closed) { closed = true; _closed = false; }
            }
            if (packet != null) UnityEventManager.TriggerPacketEvent("OnPacket", packet);
            else
            {
                if (closed)
                {
                    // Closing before the event means NetworkClose handlers already see IsConnected
                    // as false.
                    Close();
                    UnityEventManager.TriggerEvent("NetworkClose");
                }
                return;
            }
        }
    }

    public void Send(CSPacket packet)
    {
        if (!IsConnected) return;
        try
        {
            _writer.WriteLine(PacketWire.Write(packet));
        }
        catch (IOException e)
        {
            Debug.Log("Game server send failed: " + e.Message);
        }
    }

    /// <summary>
    /// Drops the connection from this side; no "NetworkClose" follows.
    /// </summary>
    public void OnLocalDisconnected()
    {
        Close();
    }

    void Close()
    {
        TcpClient client;
        lock (_received)
        {
            client = _client;
            _client = null;
            _received.Clear();
            _closed = false;
        }
        IsConnected = false;
        _writer = null;
        // The socket is closed after _client is cleared, so the exiting reader finds a different
        // client and never sets the close flag.
        if (client != null) client.Close();
    }

    protected override void OnClose()
    {
        Close();
    }
}
