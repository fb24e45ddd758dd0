/*
 * Reports error, exception and assert log messages. Each new message is saved at the end of the
 * frame as a screenshot PNG plus a text file holding the message, stack trace, system and version
 * info under the persistent Error folder. Both are then sent over TCP from a background thread to
 * the first configured server that accepts them. Awake prunes old files and then installs the log
 * hook, and UniqueID supplies the file name prefix.
 */
using Dradavio;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

public class BugReporter : MonoBehaviour
{
    public static BugReporter Instance;

    /// <summary>
    /// Only the message reported just before is remembered, so back-to-back repeats are dropped,
    /// but A, B, A reports A twice.
    /// </summary>
    private string LastErrorLog = string.Empty;
    private string SaveErrorPath;
    private bool sending = false;

    List<string> ServerIP = new List<string>()
    {
        "203.0.113.10",
        "203.0.113.11"
    };

    List<string> LocalIP = new List<string>()
    {
        "127.0.0.1"
    };

    void Awake()
    {
        Instance = this;
        SaveErrorPath = Application.persistentDataPath + "/Error/";
        // Pruning runs before the hook is installed, so files written in this session are never
        // counted by it.
        ClearPreviousLog();

        //这里重复出现两会真的，所以做个判断
        Application.logMessageReceived += (logString, stackTrace, type) =>
        {
            // These two message patterns are dropped before the type check, whatever their log
            // type.
            if (logString.Contains("callbacks of '<"))
                return;

            if (logString.Contains("GetTransformInfoExpectUpToDate"))
                return;

            if (type != LogType.Exception && type != LogType.Error && type != LogType.Assert)
                return;

            if (LastErrorLog == logString)
                return;

            LastErrorLog = logString;
            FrameEndToReport(logString, stackTrace);
        };
    }

    /// <summary>
    /// Keeps everything while there are 8 or fewer entries; otherwise deletes the oldest until
    /// count minus 16 are gone. With 20 entries, 4 are deleted and 16 remain, which is 8 reports at
    /// one png and one txt each. With 9 to 16 entries, nothing is deleted.
    /// </summary>
    void ClearPreviousLog()
    {
        if (Directory.Exists(SaveErrorPath))
        {
            var fileEntries = Directory.GetFileSystemEntries(SaveErrorPath);
            if (fileEntries.Length <= 8)
            {
                return;
            }

            var list = new Dictionary<string, DateTime>();
            for (int i = 0; i < fileEntries.Length; i++)
            {
                FileInfo info = new FileInfo(fileEntries[i]);
                list[fileEntries[i]] = info.CreationTime;
            }

            // Sorting by creation time starts deletion from the oldest; index counts only deleted
            // files, so directories do not use up the quota.
            list = list.OrderBy(f => f.Value).ToDictionary(f => f.Key, f => f.Value);
            var index = 0;
            foreach (var kv in list)
            {
                if (index >= fileEntries.Length - 8 * 2)
                {
                    break;
                }

                if (File.Exists(kv.Key))
                {
                    File.Delete(kv.Key);
                    index++;
                }
            }
        }
    }

    public void FrameEndToReport(string logString, string stackTrace)
    {
        StartCoroutine(SaveAndSendError(logString, stackTrace));
    }

    IEnumerator SaveAndSendError(string logString, string stackTrace)
    {
        // ReadPixels reads the frame being rendered, so the capture waits until the frame has
        // finished.
        yield return new WaitForEndOfFrame();
        //崩溃的时候保存截图
        if (!Directory.Exists(SaveErrorPath))
        {
            Directory.CreateDirectory(SaveErrorPath);
        }

        var now = DateTime.Now;
        // The name is the UniqueID followed by month and day, for example 123_0_3_7; the .png and
        // .txt files share it.
        string fileName = string.Format(string.Format("{0}_{1}_{2}", UniqueID.Create(), now.Month,
            now.Day));
        string fullFileName = $"{SaveErrorPath}{fileName}";
        string jpgFileName = $"{fullFileName}.png";

        Texture2D texture = new Texture2D(Screen.width, Screen.height);
        texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        texture.Apply();
        var imageBytes = texture.EncodeToPNG();
        // The texture is destroyed once the PNG bytes exist; only the byte array is kept for the
        // upload.
        Destroy(texture);
        File.WriteAllBytes(jpgFileName, imageBytes);



        //错误日志
        string errorInfo = logString + "\r\n" + stackTrace.ToString() + "\r\n" +
                           $"OperatingSystem {SystemInfo.operatingSystem}\r\n" +
                           $"DeviceType {SystemInfo.deviceType}\r\n" +
                           $"BuildVersion {GameVersion.BuildVer}\r\n" +
                           $"ScriptVersion {GameVersion.ScripteVer}\r\n" +
                           $"ResourceVersion {GameVersion.ResVer}";

        //存到文本文件中
        using (StreamWriter writer = new StreamWriter(new FileStream($"{fullFileName}.txt",
                   FileMode.Create), Encoding.UTF8))
        {
            writer.Write(errorInfo);
        }

        // Runs on a new thread so the blocking connect and send do not stall the game; each report
        // gets its own thread.
        new Thread(() =>
        {
            SocketSend(errorInfo, imageBytes);
        }).Start();
    }

    enum ErrorInfoType
    {
        ErrorLog,
        Img
    }

    /// <summary>
    /// Servers are tried in list order, using the local list when ClientCfg.LOCAL_SERVERS is set.
    /// The first successful send ends the method, and an exception is logged before moving to the
    /// next address. If every address fails, the report is not retried.
    /// </summary>
    void SocketSend(string errorInfo, byte[] imageBytes)
    {
        if (sending)
            return;

        foreach (var ip in ClientCfg.LOCAL_SERVERS ? LocalIP : ServerIP)
        {
            try
            {
                Debug.Log($"trying sending to {ip}");
                var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // SendTimeout bounds only Send; Connect keeps its own default timeout.
                socket.SendTimeout = 1000;
                EndPoint endPoint = new IPEndPoint(IPAddress.Parse(ip), 4601);
                socket.Connect(endPoint);
                // The payload is the build version, two fixed integers, the error text, and then
                // the image, tagged Img with its length written before the bytes.
                Swift.WriteBuffer buffer = new();
                buffer.Write(GameVersion.BuildVer);
                buffer.Write(2);
                buffer.Write(0);
                buffer.Write(errorInfo);
                buffer.Write((int)ErrorInfoType.Img);
                buffer.Write(imageBytes.Length);
                buffer.Write(imageBytes);
                socket.Send(buffer.Data);
                socket.Close();
                return;
            }
            catch (Exception exception)
            {
                Debug.Log(exception.Message + "\n" + exception.StackTrace);
            }

            sending = false;
        }
    }
}

public static class UniqueID
{
    private static ulong lastSecond = 0;
    private static ulong index = 0;
    public static string Create()
    {
        // Counts whole seconds since a fixed epoch. Calls within the same second count up, so
        // three calls give s_0, s_1 and s_2, and the next second starts again at 0.
        ulong second = (ulong)DateTime.Now.Subtract(new DateTime(2020, 1, 1)).TotalSeconds;
        if (lastSecond == second)
        {
            index++;
        }
        else
        {
            lastSecond = second;
            index = 0;
        }

        return $"{second}_{index}";
    }
}
