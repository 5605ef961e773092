using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using FensaRo.Garrison.LanvoFen;

namespace FensaRo.Garrison.World
{
    /// <summary>
    /// A chat panel with channels: GENERAL_CHANNEL for the group's chat, any other key for the
    /// private chat ("chat tag") with that player id. Lines are kept per channel and, when
    /// SaveRoot is set, written to SaveRoot/&lt;channel&gt;.txt with a read pointer (lines read so
    /// far) in SaveRoot/&lt;channel&gt;.read, so unread chats survive a restart.
    /// </summary>
    public class ChatView : MonoBehaviour
    {
        public const int GENERAL_CHANNEL = 0;
        /// <summary>
        /// Marks a line that stands for a friend request rather than a message.
        /// </summary>
        public const char REQUEST_TAG = '\x05';

        [Header("UI Fields")]
        public Text ChatTitle;
        public Text ChatLog;
        public InputField MessageInput;

        [Header("Chat Settings")]
        public NMOperation.ChatAction.MessageType ChannelMessageType = NMOperation.ChatAction.MessageType.Lobby;
        public NMOperation.ChatAction.MessageType PrivateMessageType = NMOperation.ChatAction.MessageType.Private;

        /// <summary>
        /// Folder of the saved chats, set by the view that owns the panel; null keeps the chats in
        /// memory only.
        /// </summary>
        [HideInInspector]
        public string SaveRoot;

        protected virtual string SaveFolder
        {
            get { return SaveRoot; }
        }

        public int CurrentChannel { get; private set; }

        readonly Dictionary<int, List<string>> _logs = new Dictionary<int, List<string>>();

        #region Channels
        /// <summary>
        /// Shows a channel and marks it read.
        /// </summary>
        public void ShowChannel(int channel, string title)
        {
            CurrentChannel = channel;
            ChatTitle.text = title;
            MarkRead(channel);
            RefreshLog();
        }

        /// <summary>
        /// Adds a line to a channel. Returns true when the line is on screen right now (the panel
        /// is open on that channel); it is then marked read.
        /// </summary>
        public bool AddLine(int channel, string line)
        {
            GetLog(channel).Add(line);
            if (SaveFolder != null)
            {
                Directory.CreateDirectory(SaveFolder);
                File.AppendAllText(LogPath(channel), line.Replace('\n', ' ') + "\n");
            }

            bool shown = gameObject.activeInHierarchy && channel == CurrentChannel;
            if (shown)
            {
                MarkRead(channel);
                RefreshLog();
            }
            return shown;
        }

        public List<string> GetLog(int channel)
        {
            List<string> log;
            if (!_logs.TryGetValue(channel, out log))
            {
                log = new List<string>();
                if (SaveFolder != null && File.Exists(LogPath(channel)))
                    log.AddRange(File.ReadAllLines(LogPath(channel)));
                _logs[channel] = log;
            }
            return log;
        }

        /// <summary>
        /// Remembers that every line of the channel has been read.
        /// </summary>
        public void MarkRead(int channel)
        {
            if (SaveFolder == null)
                return;
            Directory.CreateDirectory(SaveFolder);
            File.WriteAllText(ReadPointerPath(channel), GetLog(channel).Count.ToString());
        }

        /// <summary>
        /// The saved channels that hold more lines than their read pointer.
        /// </summary>
        public List<int> LoadUnreadChannels()
        {
            List<int> unread = new List<int>();
            if (SaveFolder == null || !Directory.Exists(SaveFolder))
                return unread;

            foreach (string file in Directory.GetFiles(SaveFolder, "*.txt"))
            {
                int channel;
                if (!int.TryParse(Path.GetFileNameWithoutExtension(file), out channel))
                    continue;
                if (GetLog(channel).Count > ReadPointer(channel))
                    unread.Add(channel);
            }
            return unread;
        }

        /// <summary>
        /// Removes the lines that match from every saved or loaded channel.
        /// </summary>
        public void RemoveLines(System.Predicate<string> match)
        {
            List<int> channels = new List<int>(_logs.Keys);
            if (SaveFolder != null && Directory.Exists(SaveFolder))
            {
                foreach (string file in Directory.GetFiles(SaveFolder, "*.txt"))
                {
                    int channel;
                    if (int.TryParse(Path.GetFileNameWithoutExtension(file), out channel) && !channels.Contains(channel))
                        channels.Add(channel);
                }
            }

            foreach (int channel in channels)
            {
                List<string> log = GetLog(channel);
                if (log.RemoveAll(match) == 0)
                    continue;
                if (SaveFolder != null)
                {
                    int read = System.Math.Min(ReadPointer(channel), log.Count);
                    File.WriteAllLines(LogPath(channel), log);
                    File.WriteAllText(ReadPointerPath(channel), read.ToString());
                }
            }
            RefreshLog();
        }

        /// <summary>
        /// Drops the private chat with a player, saved files included. If it was on screen, the
        /// panel goes back to the general channel.
        /// </summary>
        public void ClearChatTag(int channel)
        {
            _logs.Remove(channel);
            if (SaveFolder != null && Directory.Exists(SaveFolder))
            {
                File.Delete(LogPath(channel));
                File.Delete(ReadPointerPath(channel));
            }
            if (CurrentChannel == channel)
                ShowChannel(GENERAL_CHANNEL, ChatTitle.text);
        }

        /// <summary>
        /// Forgets every channel and deletes the saved chats (the player left the guild).
        /// </summary>
        public void CleanGuildChatLocalSave()
        {
            _logs.Clear();
            if (SaveFolder != null && Directory.Exists(SaveFolder))
                Directory.Delete(SaveFolder, true);
            CurrentChannel = GENERAL_CHANNEL;
            RefreshLog();
        }
        #endregion

        #region UI actions
        /// <summary>
        /// Sends the typed message to the current channel. The line is added when the server
        /// echoes it back.
        /// </summary>
        public void OnSendClicked()
        {
            string message = MessageInput.text;
            if (string.IsNullOrEmpty(message))
                return;

            NMOperation.ChatAction action = NMOperation.ChatAction.CreateCommand<NMOperation.ChatAction>();
            action.Request.To = CurrentChannel;
            action.Request.Message = message;
            action.Request.MessageType = CurrentChannel == GENERAL_CHANNEL ? ChannelMessageType : PrivateMessageType;
            NetworkManager.Instance.QueryServerEvent(action);

            MessageInput.text = string.Empty;
        }

        public void OnCloseClicked()
        {
            gameObject.SetActive(false);
        }
        #endregion

        void RefreshLog()
        {
            List<string> lines = new List<string>();
            foreach (string line in GetLog(CurrentChannel))
                lines.Add(line.TrimStart(REQUEST_TAG));
            ChatLog.text = string.Join("\n", lines);
        }

        int ReadPointer(int channel)
        {
            int read = 0;
            if (File.Exists(ReadPointerPath(channel)))
                int.TryParse(File.ReadAllText(ReadPointerPath(channel)), out read);
            return read;
        }

        string LogPath(int channel)
        {
            return Path.Combine(SaveFolder, channel + ".txt");
        }

        string ReadPointerPath(int channel)
        {
            return Path.Combine(SaveFolder, channel + ".read");
        }
    }
}
