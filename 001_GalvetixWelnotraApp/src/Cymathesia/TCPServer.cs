/*
 * Runs a TCP server inside a Unity scene that keeps connected clients in sync with the active song
 * stored in the repository. Every message is framed as a 4-byte magic header, a 4-byte
 * little-endian length and a UTF-8 JSON body whose integer "type" field selects the handler. On
 * connect, a client receives the current song data, song list, selection, recording flag and tempo
 * state, and a per-connection read loop then feeds its messages into ParseJsonData. Repository
 * changes, audio stop and cymatic clicks push updates back out. During recording, clicks edit the
 * song's cymatic timeline at the playhead, and a coroutine stretches the newest entry as the
 * playhead moves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using static Galvetix.Welnotra.App.Cells.Audio;
using static Galvetix.Welnotra.App.Cells.Db;
using Galvetix.Welnotra.App.Events;
using Galvetix.Welnotra.App.Stores.Audio.Actions;
using Galvetix.Welnotra.App.Stores.Audio.States;
using Juce4Unity;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Models.Abstract;
using Galvetix.Welnotra.Domain.Repository.Models.Ids;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.Domain.Repository.Values.Song;
using Galvetix.Welnotra.Utils;
using Galvetix.Welnotra.Utils.Enumerable;
using Galvetix.Welnotra.Utils.MathE;
using MoreLinq.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Galvetix.Welnotra.App.Cymathesia
{
    /// <summary>
    /// Shared state (the connection list, Recording, SelectedCymaticDataId and the tempo fields) is
    /// touched from async continuations as well as the main thread. Only _connections is guarded by
    /// a lock, and each lock is held just long enough to copy or mutate the list.
    /// </summary>
    public class TCPServer : MonoBehaviour
    {
        /// <summary>
        /// Port the listener binds to on every interface; serialized so it can be set in the Unity
        /// inspector.
        /// </summary>
        [SerializeField] private int port = 12345;
        /// <summary>
        /// All live client connections; always accessed under lock(_connections), and broadcasts
        /// iterate it to fan out frames.
        /// </summary>
        private readonly List<Connection> _connections = new List<Connection>();
        /// <summary>
        /// Playhead position in beats, as last reported by a client in a BPMBeatsPlaying message;
        /// read by the recording logic and the duration coroutine.
        /// </summary>
        private double _currentPlayheadBeat;

        private int _bpm = 120;
        private bool _ignoreRepositoryChange;
        private bool _playing;
        private TcpListener _tcpListener;
        /// <summary>
        /// Handle of the running UpdateCymaticDuration coroutine, kept so UpdateCymaticId can stop
        /// it before starting a new one.
        /// </summary>
        private Coroutine _updateCymaticDurationRoutine;
        /// <summary>
        /// Written as the first four bytes of every outgoing frame; ReadFromClient consumes the
        /// matching four bytes of each incoming frame before the length.
        /// </summary>
        private const uint MAGIC_HEADER = 0xF2B49E2C;

        /// <summary>
        /// The connection that last reported recording=true, or null when nobody is recording;
        /// cleared when that connection drops.
        /// </summary>
        private Connection Recording { get; set; }
            
        /// <summary>
        /// Id of a CymaticData entry in the active song, not a repository CymaticId; an empty
        /// string means nothing is selected.
        /// </summary>
        private string SelectedCymaticDataId { get; set; } = string.Empty;
        
        /// <summary>
        /// Subscribes to the three change sources before the listener starts, so state changes made
        /// after a client connects are pushed to it. AcceptClients is started without awaiting, so
        /// Start returns while the accept loop keeps running.
        /// </summary>
        private async void Start()
        {
            // As repository state changes
            Cells.Db.Cells.Repository.Subscribe(RepositoryChanged);

            // As audio state changes
            Cells.Audio.Cells.State.Subscribe(OnAudioStateChanged);
            
            // On cymatic selected event
            EventManager.EventSent += EventManagerOnEventSent;

            // Start listening for incoming connections
            _tcpListener = new TcpListener(IPAddress.Any, port);
            _tcpListener.Start();
            
            // The returned task is not awaited; the accept loop logs its own failures and exits on
            // them.
            AcceptClients();
        }

        /// <summary>
        /// Unsubscribes everything Start registered, so no handler runs against a destroyed
        /// component, and then tears down networking.
        /// </summary>
        private void OnDestroy()
        {
            UnityEngine.Debug.LogWarning("Closing TCP Server");
            
            Cells.Db.Cells.Repository.Unsubscribe(RepositoryChanged);

            Cells.Audio.Cells.State.Unsubscribe(OnAudioStateChanged);
            
            EventManager.EventSent -= EventManagerOnEventSent;
            
            // Stopping the listener makes the pending AcceptTcpClientAsync throw, which one of the
            // catch handlers in AcceptClients turns into a loop exit.
            _tcpListener.Stop();

            List<Connection> list;
            lock (_connections)
            {
                // The list is copied under the lock so each connection can be closed outside it;
                // closing makes its read loop call Disconnect, which needs the same lock to remove
                // itself.
                list = _connections.ToList();
            }
            
            Recording = null;
            
            foreach (Connection connection in list)
            {
                connection.Disconnect();
            }
        }

        /// <summary>
        /// Accepts clients one at a time. For each client it registers the connection, sends the
        /// full initial state to that client only, then starts its read loop. Any exception ends
        /// the loop, after which no further clients are accepted.
        /// </summary>
        private async Task AcceptClients()
        {
            while (true)
            {
                try
                {
                    UnityEngine.Debug.LogWarning("Waiting for next client");
                    TcpClient client = await _tcpListener.AcceptTcpClientAsync();
                    Connection connection = new Connection(client);

                    lock (_connections)
                    {
                        _connections.Add(connection);
                    }
                    UnityEngine.Debug.LogWarning("Client connected");
                    
                    // The initial sync order is song data, song list, selection, recording flag
                    // (always sent as false here), then tempo state. A new client therefore has
                    // the song before it receives a selection that refers to its entries.
                    await SendUpdatedSongData(toOnlyThisConnection: connection);
                    await SendSongList(connection);
                    await SendCymaticSelection(connection);
                    await SendRecording(false, connection);

                    var requestMetadata = new
                    {
                        type = NetworkDataTypes.BPMBeatsPlaying,
                        bpm = _bpm,
                        beat = _currentPlayheadBeat,
                        playing = _playing
                    };
                    await SendData(JsonConvert.SerializeObject(requestMetadata), connection);
                    
                    // ReadFromClient is async void and runs on its own, so the accept loop goes
                    // straight back to waiting for the next client.
                    ReadFromClient(connection);
                }
                catch (ObjectDisposedException)
                {
                    // Listener stopped, exit loop
                    break;
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogWarning(e);
                    break;
                }
            }
        }

        /// <summary>
        /// Builds chord options from the avoid intervals for the cymatic's scale and chord. Each
        /// entry carries the interval's numeric value, its scale name, and that value shifted by
        /// the key prefix index.
        /// </summary>
        private static List<IntervalData> CalculateChordOptions(Cymatic c, int prefixIndex)
        {
            return Data.GetAvoidIntervals(c.Scale, c.Setting.Chord.Value, true)
                .Select(ai => new IntervalData(
                    Data.Intervals[ai.Interval],
                    IntervalExtensions.ScaleName(ai.Interval),
                    Data.Intervals[ai.Interval] + prefixIndex))
                .ToList();
        }

        /// <summary>
        /// Produces one CymaticOptionsData per entry of songData.Cymatics, in the same order, so
        /// index i in the final Select matches songData.Cymatics[i]. Entries with no CymaticId, or
        /// whose cymatic is not in the active palette, become null and fall back to a default
        /// cymatic.
        /// </summary>
        private List<CymaticOptionsData> CalculateCymaticOptions(SongData songData)
        {
            return songData.Cymatics
                .Select(c =>
                    string.IsNullOrEmpty(c.CymaticId)
                        ? null
                        : Cells.Db.Cells.Repository.Value.Find<Cymatic>((CymaticId)c.CymaticId))
                // This is technically incorrect, but for now we'll just take
                // whichever cymatics happen to exist in the active palette for
                // the sake of enhancing performance
                .Select(c => Equals(c?.Parent.ParentId, Cells.Db.Cells.ActivePalette.Value.Id) ? c : null)
                .ToList()
                .Select((actualCymatic, i) =>
                {
                    // The fallback is the first cymatic of the first bank of a default repository,
                    // so a missing cymatic still yields a key, colour and option lists.
                    Cymatic c = actualCymatic ?? Repository.DefaultWithFreeBanks().ActivePalette.Banks.First()
                        .Cymatics.First();
                    
                    Letter key = c.Parent.Parent.APSetting.Key.Value;
                    Letter prefix = c.EnharmonicPrefix(key);
    
                    // The prefix's index is used both as the theme colour slot and as the offset
                    // added to interval values in the scale and chord options.
                    int prefixIndex = Data.IndexOfCommonEquivalent(prefix);
                    
                    string acColorHex = c.Parent.Parent.APSetting.ActiveTheme[prefixIndex].ToColor().ToHex();
    
                    // Captured before the scale is overwritten below, so CalculateVoiceOptions can
                    // restore the blank scale afterwards.
                    bool cymaticWasBlank = c.Scale == Scale.blank;
                    if (cymaticWasBlank || actualCymatic == null)
                    {
                        // We make the cymatic temporarily chromatic in order to retrieve avoid intervals since 
                        // this is easier than iterating the avoid intervals with an offset manually.
                        c.Scale = Scale.chromatic;
                    }
                    
                    // Calculate scale options
                    List<IntervalData> scaleOptions = CalculateScaleOptions(
                        Data.Scales[c.Scale].Select(x => x(false)
                            .Interval).ToList(), prefixIndex);
                    
                    // Calculate chord options
                    List<IntervalData> chordOptions = CalculateChordOptions(c, prefixIndex);

                    // Must run after the scale and chord options, because it restores Scale.blank
                    // on blank cymatics that were switched to chromatic above.
                    List<int> cymaticVoicingOptions = CalculateVoiceOptions(c, key, cymaticWasBlank);

                    // Send data to client
                    return new CymaticOptionsData(
                        2,
                        songData.Cymatics[i].Id,
                        songData.Cymatics[i].CymaticId,
                        songData.Cymatics[i].Duration,
                        acColorHex,
                        actualCymatic == null ? "N/A" : prefix.Name(),
                        c.Setting.VoiceCount.Value == VoiceCount.Any
                            ? chordOptions.Count
                            : c.Setting.VoiceCount.Value.Value,
                        (actualCymatic == null || cymaticWasBlank),
                        scaleOptions,
                        chordOptions,
                        cymaticVoicingOptions);
                }).ToList();
        }

        /// <summary>
        /// Shifts each interval value by prefixIndex and drops any value of 12 or more whose
        /// lower-octave equivalent is already in the list. For example, with prefixIndex 3 an
        /// interval value of 9 becomes 12, and it is removed if 0 is present. The loop runs
        /// backwards so RemoveAt never shifts an index still to be visited, and both lists are
        /// trimmed together to stay aligned for the zip. The intervals list passed in is modified.
        /// </summary>
        private static List<IntervalData> CalculateScaleOptions(List<Interval> intervals, int prefixIndex)
        {
            List<int> midiIntervals = intervals
                .Select(interval => Data.Intervals[interval] + prefixIndex).ToList();

            for (int i = midiIntervals.Count - 1; i >= 0; i--)
            {
                if ((midiIntervals[i] >= 12 && midiIntervals.Contains(midiIntervals[i] % 12) ||
                     (midiIntervals[i] >= 24 && midiIntervals.Contains((midiIntervals[i] % 12) + 12))))
                {
                    midiIntervals.RemoveAt(i);
                    intervals.RemoveAt(i);
                }
            }

            return midiIntervals.ZipShortest(intervals, (midi, interval) =>
                new IntervalData(Data.Intervals[interval], interval.ScaleName(), midi)).ToList();
        }

        /// <summary>
        /// Simulates playing the cymatic on a fresh AudioState with the current voice-lead,
        /// voice-lead-mode and sustain settings. Before the call, bass is forced on in Normal mode
        /// and the voice count set to Max, so every possible voice appears; afterwards every
        /// changed setting is restored. The resulting MIDI values are returned raised by 12.
        /// </summary>
        private static List<int> CalculateVoiceOptions(Cymatic c, Letter key, bool isBlank)
        {
            AudioState audioState = new AudioState();
            bool bassDisabled = false;
            BassMode prevBassMode = BassMode.Normal;
            if (!c.Setting.Bass.Value.Enabled)
            {
                bassDisabled = true;
                c.Setting.Bass.Value.Enabled = true;
                // The previous mode is saved only on this path, so it is restored only when bass
                // was originally disabled.
                prevBassMode = c.Setting.Bass.Value.Mode;
                c.Setting.Bass.Value.Mode = BassMode.Normal;
            }
            VoiceCount prevVoiceCount = c.Setting.VoiceCount.Value;
            c.Setting.VoiceCount.Value = VoiceCount.Max;
            // Play runs while the temporary settings are in place; the restores below must follow
            // it or the shared Cymatic would keep the forced values.
            AudioState result = audioState.Play(new PlayAction(Cells.Db.Cells.VoiceLead.Value.Value, 
                Cells.Db.Cells.VoiceLeadMode.Value, c, key, Cells.Db.Cells.Sustain.Value));
            c.Setting.VoiceCount.Value = prevVoiceCount;
            if (bassDisabled)
            {
                c.Setting.Bass.Value.Enabled = false;
                c.Setting.Bass.Value.Mode = prevBassMode;
            }
            if (isBlank)
            {
                c.Scale = Scale.blank;
            }
            return result.Played.MidiValues.Select(m => m + 12).ToList();
        }

        /// <summary>
        /// Length in beats of one grid step, indexed by SongData.GridResolution; index 5, for
        /// example, gives one beat. It is also the minimum duration of a recorded cymatic.
        /// </summary>
        private static readonly double[] _subdivisions = { 6, 4, 3, 2, 1.5, 1, .75, .5, .375, .25, .1875, .125 };

        /// <summary>
        /// Sums the durations of all entries before cymaticIndex; with durations 4, 2, 1 and index
        /// 2, the start beat is 6.
        /// </summary>
        private double CymaticStartBeat(SongData song, int cymaticIndex)
        {
            double startBeat = 0;
            for (int i = cymaticIndex - 1; i >= 0; i--)
            {
                startBeat += song.Cymatics[i].Duration;
            }

            return startBeat;
        }

        /// <summary>
        /// Closes the socket, releases the recording role if this connection held it, and removes
        /// the connection from the broadcast list.
        /// </summary>
        private void Disconnect(Connection connection)
        {
            UnityEngine.Debug.LogWarning("Client disconnected.");
            connection.Disconnect();
            if (Recording == connection)
            {
                Recording = null;
            }

            lock (_connections)
            {
                _connections.Remove(connection);
            }
        }

        /// <summary>
        /// Only CymaticClickedEvent is handled; the update task is not awaited, so failures inside
        /// it are not observed here.
        /// </summary>
        private async void EventManagerOnEventSent(IEventData obj)
        {
            if (obj is CymaticClickedEvent cymaticClickedEvent)
            { 
                UpdateCymaticId(cymaticClickedEvent.CymaticId);
            }
        }

        private void OnAudioStateChanged()
        {
            // Fires only on the transition from playing to stopped, dispatching a click with a
            // null id. UpdateCymaticId treats that as clearing the selection and stopping the
            // duration coroutine.
            if (Cells.Audio.Cells.State.PrevValue?.Playing == true && !Cells.Audio.Cells.State.Value.Playing)
            {
                CymaticClickedEvent.Dispatch(null);
            }
        }

        /// <summary>
        /// Dispatches on the integer "type" field. The "!" operators assume the field exists, so a
        /// missing field throws, and ReadFromClient logs that and drops the connection. Unknown
        /// types are ignored.
        /// </summary>
        private async Task ParseJsonData(string jsonData, Connection connection)
        {
            // Deserialize the JSON data into a JObject
            JObject obj = JObject.Parse(jsonData);

            // Check the type of the data and deserialize accordingly
            int type = obj.GetValue("type")!.Value<int>();

            switch (type)
            {
                case NetworkDataTypes.SongData:
                    {
                        Song cymBridgeSong = DbUtils.ProRepository.ActiveSong;
                        SongData songData = JsonConvert.DeserializeObject<SongData>(jsonData);
                        // A song id that does not match the active song makes every client, the
                        // sender included, receive the server's copy, so the sender is corrected.
                        if (songData.Id != (string)cymBridgeSong.Id)
                        {
                            UnityEngine.Debug.LogWarning($"InvalidSongId: {songData.Id} expected: {cymBridgeSong.Id}");
                            await SendUpdatedSongData();
                        }
                        else
                        {
                            // A matching song is persisted and forwarded to the other clients; the
                            // sender is excluded unless the options recomputed in
                            // SendUpdatedSongData differ from the stored ones.
                            await SendUpdatedSongData(songData.Clone(), excludeConnection: connection);
                        }
                    }
                    break;
                case NetworkDataTypes.CymaticSelection:
                    SelectedCymaticDataId = obj.GetValue("id")!.ToString();
                    await SendCymaticSelection(excludeConnection: connection);
                    break;
                case NetworkDataTypes.AddSong:
                    Song newSong = Song.Default();
                    // Tries "Song 1", "Song 2" and so on until no existing song has that name;
                    // with "Song 1" and "Song 2" taken, the new song is named "Song 3".
                    int i = 0;
                    do
                    {
                        newSong.Name = $"Song {++i}";
                    } while (DbUtils.ProRepository.Songs.Values.FindIndex(s => s.Name == newSong.Name) != -1);

                    DbUtils.ProRepository.Songs.Add(newSong);
                    DbUtils.ProRepository.ActiveSongId = newSong.SongId;
                    DbUtils.ProDb.Commit();

                    await SendUpdatedSongData();
                    await SendSongList();
                    break;
                case NetworkDataTypes.ChangeSong:
                    string activateSongId = obj.GetValue("id")?.ToString();
                    // Ids that are empty or not among the stored songs are ignored without a
                    // reply.
                    if (!string.IsNullOrEmpty(activateSongId) &&
                        DbUtils.ProRepository.Songs.Contains(new SongId(activateSongId)))
                    {
                        // The selection refers to an entry of the previous song, so it is cleared
                        // and broadcast before the new song data is sent.
                        SelectedCymaticDataId = "";
                        DbUtils.ProRepository.ActiveSongId = (SongId)activateSongId;
                        DbUtils.ProDb.Commit();

                        await SendCymaticSelection();
                        await SendUpdatedSongData();
                        await SendSongList();
                    }

                    break;
                case NetworkDataTypes.Recording:
                    // The sender becomes the recording connection or releases the role. The other
                    // clients are then sent a Recording message whose flag is false.
                    Recording = obj.GetValue("recording")!.Value<bool>() ? connection : null;
                    await SendRecording(false, excludeConnection: connection);
                    break;
                case NetworkDataTypes.BPMBeatsPlaying:
                    // Tempo state is stored without a reply; the playhead and playing flag drive
                    // recording in UpdateCymaticId and UpdateCymaticDuration.
                    _bpm = obj.GetValue("bpm")!.Value<int>();
                    _currentPlayheadBeat = obj.GetValue("beat")!.Value<double>();
                    _playing = obj.GetValue("playing")!.Value<bool>();
                    break;
            }
        }

        /// <summary>
        /// Reads frames from one connection until it closes or fails. Every exit path calls
        /// Disconnect, so the connection is removed from the broadcast list and released from
        /// recording. The two buffers are reused for every frame.
        /// </summary>
        private async void ReadFromClient(Connection connection)
        {
            byte[] headerBuffer = new byte[4];
            byte[] readBuffer = new byte[8192];

            while (true)
            {
                try
                {
                    TcpClient prevClient = connection.Client;
                    if (prevClient == null || !prevClient.Connected)
                    {
                        Disconnect(connection);
                        break;
                    }
                    
                    // The first four bytes of a frame are the magic header written by the sending
                    // side; the buffer is overwritten by the length read that follows.
                    int bytesRead = await connection.Stream.ReadAsync(headerBuffer, 0, headerBuffer.Length);
                    if (bytesRead == 0)
                    {
                        Disconnect(connection);
                        break; // Connection closed
                    }
                    
                    bytesRead = await connection.Stream.ReadAsync(headerBuffer, 0, headerBuffer.Length);
                    if (bytesRead == 0)
                    {
                        Disconnect(connection);
                        break; // Connection closed
                    }

                    // The length is sent little-endian, so the bytes are reversed on a big-endian
                    // host before conversion.
                    if (!BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(headerBuffer);
                    }

                    int messageSize = BitConverter.ToInt32(headerBuffer, 0);
                    // A negative length cannot be a valid body and ends the connection.
                    if (messageSize < 0)
                    {
                        Disconnect(connection);
                        break;
                    }

                    // Grow the message as data arrives rather than allocating the announced size up front
                    MemoryStream message = new MemoryStream();

                    int bytesReadTotal = 0;
                    while (bytesReadTotal < messageSize)
                    {
                        // Reads at most the remaining body length, so bytes of the next frame are
                        // never consumed. A 20000-byte body arrives in reads of up to 8192, 8192
                        // and 3616 bytes.
                        bytesRead = await connection.Stream.ReadAsync(readBuffer, 0,
                            Math.Min(readBuffer.Length, messageSize - bytesReadTotal));
                        if (bytesRead == 0)
                        {
                            // Connection closed
                            Disconnect(connection);
                            return;
                        }

                        message.Write(readBuffer, 0, bytesRead);
                        bytesReadTotal += bytesRead;
                    }

                    // GetBuffer can return more capacity than was written, so only message.Length
                    // bytes are decoded.
                    string jsonData = Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length);

                    await ParseJsonData(jsonData, connection);
                }
                catch (ObjectDisposedException)
                {
                    // Listener stopped, exit loop
                    Disconnect(connection);
                    break;
                }
                catch (IOException)
                {
                    // Client disconnected, exit loop
                    Disconnect(connection);
                    break;
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                    Disconnect(connection);
                    break;
                }
            }
        }
        
        /// <summary>
        /// Pushes song data to every client whenever the repository changes; the call is not
        /// awaited.
        /// </summary>
        private async void RepositoryChanged()
        {
            if (_ignoreRepositoryChange == true)
            {
                return;
            }
            SendUpdatedSongData();
        }

        /// <summary>
        /// Broadcasts the current selection id, optionally to a single connection or to all
        /// connections except one.
        /// </summary>
        private async Task SendCymaticSelection(Connection onlyThisConnection = null, Connection excludeConnection = null)
        {
            var json = new { type = NetworkDataTypes.CymaticSelection, id = SelectedCymaticDataId };
            await SendData(JsonConvert.SerializeObject(json), onlyThisConnection, excludeConnection);
        }
        
        /// <summary>
        /// Frames json as magic header, little-endian byte length and UTF-8 body in a single
        /// buffer. The buffer is written to one connection when one is given, or to every
        /// registered connection except excludeConnection. Writes start under the lock but are
        /// awaited after it is released, and any failure is logged rather than rethrown.
        /// </summary>
        private async Task SendData(string json, Connection connection = null, Connection excludeConnection = null)
        {
            try
            {
                byte[] jsonBytes = Encoding.UTF8.GetBytes(json);
            
                byte[] magicBytes = BitConverter.GetBytes(MAGIC_HEADER);
                byte[] lengthBytes = BitConverter.GetBytes(jsonBytes.Length);

                if (!BitConverter.IsLittleEndian)
                {
                    Array.Reverse(magicBytes);
                    Array.Reverse(lengthBytes);
                }

                byte[] fullSendData = new byte[magicBytes.Length + lengthBytes.Length + jsonBytes.Length];
            
                Buffer.BlockCopy(magicBytes, 0, fullSendData, 0, magicBytes.Length);
                Buffer.BlockCopy(lengthBytes, 0, fullSendData, magicBytes.Length, lengthBytes.Length);
                Buffer.BlockCopy(jsonBytes, 0, fullSendData, magicBytes.Length + lengthBytes.Length, jsonBytes.Length);
                
                if (connection != null)
                {
                    await connection.Stream.WriteAsync(fullSendData, 0, fullSendData.Length);
                    return;
                }
                
                List<Task> tasks;
                lock (_connections)
                {
                    tasks = _connections.Where(c => c != excludeConnection)
                        .Select(c => c.Stream.WriteAsync(fullSendData, 0, fullSendData.Length)).ToList();
                }

                await Task.WhenAll(tasks);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning($"Unable to send data: {e}");
            }
        }

        /// <summary>
        /// The recording flag sent is the parameter, not the current Recording state.
        /// </summary>
        private async Task SendRecording(bool recording, Connection onlyThisConnection = null, Connection excludeConnection = null)
        {
            var json = new { type = NetworkDataTypes.Recording, recording };
            await SendData(JsonConvert.SerializeObject(json), onlyThisConnection, excludeConnection);
        }

        /// <summary>
        /// Sends the id and name of every stored song, to one connection or to all of them when
        /// none is given.
        /// </summary>
        private async Task SendSongList(Connection connection = null)
        {
            SongListData[] songListData = DbUtils.ProRepository.Songs.Values.Select(s => new SongListData
            {
                Id = (string)s.SongId,
                Name = s.Name
            }).ToArray();
            
            var json = new { type = NetworkDataTypes.SongListData, songs = songListData };
            await SendData(JsonConvert.SerializeObject(json), connection);
        }

        /// <summary>
        /// Returns early when no client is connected, so nothing is computed or persisted in that
        /// case. Otherwise it attaches freshly computed cymatic options, persists the result
        /// through SetSongData and broadcasts it. The excluded connection is still included when
        /// the options differ from the stored ones, since its copy would lack the new options.
        /// </summary>
        private async Task SendUpdatedSongData(SongData data = null, Connection toOnlyThisConnection = null, Connection excludeConnection = null)
        {
            lock (_connections)
            {
                if (_connections.Count == 0) return;
            }
            
            SongData prevSongData = DbUtils.ProRepository.ActiveSong.DeserializedData;
            // Get song data from db if passed data is null
            SongData songData = data ?? prevSongData;
            
            // Add cymatic options
            songData.CymaticOptions = CalculateCymaticOptions(songData);

            bool optionsChanged = !prevSongData.CymaticOptions.NullableSequenceEqual(songData.CymaticOptions);
            
            // Serialize data
            SetSongData(songData);
            // The song is serialized after CymaticOptions is set, so clients receive the options
            // with the song.
            string payload = JsonConvert.SerializeObject(songData, Newtonsoft.Json.Formatting.Indented);
            await SendData(payload, toOnlyThisConnection, optionsChanged ? null : excludeConnection);
        }

        /// <summary>
        /// The write to the active song and the commit are queued onto the main thread via
        /// ThreadManager, so callers on other threads can persist without touching the database
        /// directly.
        /// </summary>
        private void SetSongData(SongData data)
        {
            ThreadManager.RunOnMainThread(() =>
            {
                DbUtils.ProRepository.ActiveSong.Data = JsonConvert.SerializeObject(data);
                DbUtils.ProDb.Commit();
            });
        }

        /// <summary>
        /// Coroutine that runs once per frame, re-reading the stored song each time. It grows the
        /// cymatic at cymaticIndex to reach the current playhead, never below one grid step, and
        /// resends the song only when the duration changes. For example, with start beat 6,
        /// playhead 7.5 and a one-beat grid, the duration becomes 1.5. It ends once the playhead is
        /// before the cymatic's start or when StopCoroutine is called, and keeps waiting while the
        /// index is past the end of the list.
        /// </summary>
        private IEnumerator UpdateCymaticDuration(int cymaticIndex)
        {
            while (true)
            {
                yield return null;

                SongData song = DbUtils.ProRepository.ActiveSong.DeserializedData;

                if (cymaticIndex < song.Cymatics.Count)
                {
                    double cymaticStartBeat = CymaticStartBeat(song, cymaticIndex);
                    if (_currentPlayheadBeat < cymaticStartBeat)
                    {
                        break;
                    }

                    double duration = Math.Max(_subdivisions[song.GridResolution],
                        _currentPlayheadBeat - cymaticStartBeat);

                    if (!MathE.Approximately(duration, song.Cymatics[cymaticIndex].Duration))
                    {
                        song.Cymatics[cymaticIndex].Duration = duration;
                        SendUpdatedSongData(song);
                    }
                }
            }
        }

        /// <summary>
        /// Applies a clicked cymatic to the active song. The running duration coroutine is always
        /// stopped first, on the main thread, and a null id only clears the selection. Otherwise
        /// the branch depends on whether a connection is recording and playback is running, and
        /// changed data is sent before the selection. A new duration coroutine is started only when
        /// an entry was placed at the playhead.
        /// </summary>
        private async Task UpdateCymaticId(CymaticId clickedCymaticId)
        {
            SongData data = DbUtils.ProRepository.ActiveSong.DeserializedData;

            bool updated = false;
            int modCymaticAtIndex = -1;

            ThreadManager.RunOnMainThread(() =>
            {
                if (_updateCymaticDurationRoutine != null)
                {
                    StopCoroutine(_updateCymaticDurationRoutine);
                    _updateCymaticDurationRoutine = null;
                }
            });

            if (clickedCymaticId == null)
            {
                SelectedCymaticDataId = "";
                SendCymaticSelection();
                return;
            }

            // When recording while playing, the click is placed at the playhead instead of at the
            // selection.
            if (Recording != null && _playing)
            {
                double songSubdivisionBeat = _subdivisions[data.GridResolution];
                bool locatedCymatic = false;
                double curCymaticStartBeat = 0;
                for (int i = 0; i < data.Cymatics.Count && !locatedCymatic; i++)
                {
                    double nextCymaticStartBeat = curCymaticStartBeat + data.Cymatics[i].Duration;
                    // Finds the entry whose [start, end) range contains the playhead; the loop
                    // stops after the first match.
                    if (curCymaticStartBeat <= _currentPlayheadBeat && _currentPlayheadBeat < nextCymaticStartBeat)
                    {
                        locatedCymatic = true;
                        double playheadIntoCymaticBeat = _currentPlayheadBeat - curCymaticStartBeat;
                        // Inside the first grid step of the entry, the entry is replaced and reset
                        // to one step. Further in, it is cut at the playhead and the new cymatic
                        // is inserted after it. For example, with an entry spanning beats 4 to 8,
                        // a one-beat grid and the playhead at 5.5, the entry shrinks to 1.5 beats
                        // and a new one-beat entry follows it.
                        if (playheadIntoCymaticBeat <= songSubdivisionBeat)
                        {
                            data.Cymatics[i].Duration = songSubdivisionBeat;
                            data.Cymatics[i].CymaticId = (string)clickedCymaticId;
                            modCymaticAtIndex = i;
                        }
                        else
                        {
                            data.Cymatics[i].Duration = playheadIntoCymaticBeat;
                            data.Cymatics.Insert(i + 1,
                                CymaticData.Build((string)clickedCymaticId, songSubdivisionBeat));
                            modCymaticAtIndex = i + 1;
                        }
                    }

                    curCymaticStartBeat += data.Cymatics[i].Duration;
                }

                // With the playhead past the end of all entries, the new cymatic is appended to
                // fill the gap, with at least one grid step. Entries totalling 8 beats and a
                // playhead at 11 give a 3-beat entry.
                if (!locatedCymatic)
                {
                    double totalDuration = 0;
                    foreach (CymaticData cymaticData in data.Cymatics)
                    {
                        totalDuration += cymaticData.Duration;
                    }

                    data.Cymatics.Add(CymaticData.Build(
                        (string)clickedCymaticId, Math.Max(songSubdivisionBeat, _currentPlayheadBeat - totalDuration)));
                    modCymaticAtIndex = data.Cymatics.Count - 1;
                }

                updated = true;
            }
            else
            {
                modCymaticAtIndex = -1;
                // Outside recording-while-playing, the click goes to the selected entry if it is
                // found.
                int index = data.Cymatics.FindIndex(c => c.Id == SelectedCymaticDataId);
            
                if (index > -1)
                {
                    data.Cymatics[index].CymaticId = (string)clickedCymaticId;
                    updated = true;
                
                    if (Recording != null)
                    {
                        // If the user is recording, create a new cymatic after the selected one and select it
                        if (index + 1 >= data.Cymatics.Count)
                        {
                            data.Cymatics.Add(new CymaticData(2, Guid.NewGuid().ToString(), "", 4));
                        }
                        
                        SelectedCymaticDataId = data.Cymatics[index + 1].Id;
                        updated = true;
                    }
                }
                else if (Recording != null)
                {
                    // If there is none selected, assign the cymatic to the first one
                    // then select the next
                    
                    while (1 >= data.Cymatics.Count)
                    {
                        data.Cymatics.Add(new CymaticData(2, Guid.NewGuid().ToString(), "", 4));
                    }
                    
                    data.Cymatics[0].CymaticId = (string)clickedCymaticId;
                    SelectedCymaticDataId = data.Cymatics[1].Id;
                    
                    updated = true;
                }
                else
                {
                    // With no selection and no recording, the click fills the first entry with an
                    // empty CymaticId, if any.
                    foreach (CymaticData cymaticData in data.Cymatics)
                    {
                        if (string.IsNullOrEmpty(cymaticData.CymaticId))
                        {
                            cymaticData.CymaticId = (string)clickedCymaticId;
                            updated = true;
                            break;
                        }
                    }
                }
            }

            if (updated)
            {
                await SendUpdatedSongData(data);
                await SendCymaticSelection();
            }

            // Without a recording connection, the selection is cleared after every click, so each
            // click only fills a slot.
            if (Recording == null)
            {
                SelectedCymaticDataId = "";
                await SendCymaticSelection();
            }

            // modCymaticAtIndex stays at -1 outside the recording-while-playing branch, so only
            // entries placed at the playhead are stretched by the coroutine.
            if (modCymaticAtIndex > -1)
            {
                ThreadManager.RunOnMainThread(() =>
                    _updateCymaticDurationRoutine = StartCoroutine(UpdateCymaticDuration(modCymaticAtIndex)));
            }
        }
    }
}
