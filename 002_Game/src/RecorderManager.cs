/*
 * Collects controller recorders and telemetry sources for a match and moves them to and from a
 * binary recording. A ClearChannels call chooses record or playback mode, and it must come before
 * sources are added, since AddTelemetrySource passes the current mode to each source as it
 * arrives. Saving writes configuration, then each controller channel in the order added, then each
 * telemetry source, then the animation database. Loading reads the same order, so channels and
 * sources must be registered identically on both sides.
 */
using System; 
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Logger = Torteren.NLogger;
using Torteren.Platform.Unity;
using Torteren.Base;
using Torteren.CoreLTS.Serialisation;
using Torteren.Platform.Unity.Serialisation;

using Game;

public static class RecorderManager
{
	private static List<ControllerRecorder> channels;
    private static List<TelemetryRecorder.ISource> telemetrySources;
	public static MemoryStream recordingStream = null;
	
    private static bool playbackMode;



    /// <summary>
    /// Set on the first failed verify so only that one is logged; only ClearChannelsForPlayback
    /// resets it.
    /// </summary>
    private static bool telemetryMismatchOccured = false;

    public static void ClearChannelsForPlayback()
    {
        channels = new List<ControllerRecorder>();
        telemetrySources = new List<TelemetryRecorder.ISource>();

        playbackMode = true;
        telemetryMismatchOccured = false;
    }

    public static void ClearChannelsForRecording()
    {
        channels = new List<ControllerRecorder>();
        telemetrySources = new List<TelemetryRecorder.ISource>();
        playbackMode = false;
    }

    public static void AddTelemetrySource(string name, TelemetryRecorder.ISource source)
    {
        source.SetPlaybackMode(playbackMode);
        telemetrySources.Add(source);
    }

    public static void AddRecordInputChannel(ControllerRecorder channel,int controllerIndex, Bridge.Side side)
    {
        channels.Add(channel);
        channel.Info(controllerIndex, side);
    }


	/// <summary>
	/// Sizes the same four parts SaveRecording writes, serialising the configuration into a scratch
	/// stream just to measure its length.
	/// </summary>
	public static int GetRecordingSize()
	{
		int total = 0;
		foreach(var rec in channels)
		{
			total += rec.GetRecordedDataLength();
			
		}
        using (var configStream = new MemoryStream())
        {
            var configWriter = new BinaryWriter(configStream);
            Configuration.Manager.Serialise(configWriter, null, true);
            configWriter.Flush();
            total += (int)configStream.Length;
        }
        total += GetTelemetryDataLength();
        total += (int)UAnimData.mDB.SerializeDataLength();

		return total;
	}

	public static void SaveRecording(BinaryWriter bw)
	{
		Configuration.Manager.Serialise(bw, null, true);

		foreach(var rec in channels)
		{
			rec.CopyDataToStream(bw);
			
		}
        SaveTelemetry(bw);
        UAnimData.mDB.Serialize(bw);
	}
	
	/// <summary>
	/// Does nothing in playback mode, so replaying never writes a recording.
	/// </summary>
	public static void SaveRecording(string path)
	{
		if(playbackMode)
			return;
		
		var fs	= new FileStream(path, FileMode.Create);
		var bw	= new BinaryWriter(fs);

		SaveRecording(bw);
		
		fs.Close();
	}
	
	public static void LoadRecording(BinaryReader br)
	{	
		Configuration.Manager.Deserialise(br);
		
		foreach(var rec in channels)
		{
            rec.CopyDataFromStream(br);
			
		}

        LoadTelemetry(br);
        UAnimData.mDB.Deserialize(br);
	}

    public static void Flush()
    {
        foreach (var rec in channels)
        {
            rec.Flush();
        }
        foreach (var tel in telemetrySources)
        {
            tel.Flush();
        }
    }
	
	/// <summary>
	/// Reads only the configuration at the start of the file and stores the path in it; errors are
	/// logged and rethrown, unlike LoadRecording(string), which returns false.
	/// </summary>
	public static void LoadRecordingConfiguration(string path)
	{
        using (FileStream fs = new FileStream(path, FileMode.Open))
        {
            using (BinaryReader br = new BinaryReader(fs))
            {
                try
                {
                    Configuration.Manager.Deserialise(br);
                    Configuration.Manager.Data.playbackFile = path;
                }
                catch
                {
                    UnityEngine.Debug.LogError(" Could not load replay configuration: "+path);
                    throw;
                }
            }
        }
	}
	
	/// <summary>
	/// playbackFile is set only once the whole load has finished without an exception.
	/// </summary>
	public static bool LoadRecording(string path)
	{
        try
        {
            using (FileStream fs = new FileStream(path, FileMode.Open))
            {
                using (BinaryReader br = new BinaryReader(fs))
                {
                    LoadRecording(br);
                    Configuration.Manager.Data.playbackFile = path;
                }
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError(" Could not load replay file: " + path + "\n" + e.Message);
            return false;
        }
        return true;
	}
	
    /// <summary>
    /// Lengths are summed as long and cast to int at the end.
    /// </summary>
    public static int GetTelemetryDataLength()
    {
        long total = 0;
        for (int i = 0; i < telemetrySources.Count; i++)
        {
            var tel = telemetrySources[i];
            total += tel.length;
        }
        return (int)total;
    }


    /// <summary>
    /// Writes sources in list order and returns the sum of their reported lengths.
    /// </summary>
    public static int SaveTelemetry(BinaryWriter bw)
    {
        long total = 0;
        for (int i = 0; i < telemetrySources.Count; i++)
        {
            var tel = telemetrySources[i];
            total += tel.length;
            tel.Save(bw);
        }
        return (int)total;
    }

    public static void LoadTelemetry(BinaryReader br)
    {
        for (int i = 0; i < telemetrySources.Count; i++)
        {
            var tel = telemetrySources[i];
            tel.Load(br);
        }
    }

	/// <summary>
	/// Each step: records every telemetry source when the match is recorded (its settings name the
	/// file), or in playback checks the step against the recording; the first mismatch is logged.
	/// </summary>
	public static void StepUpdate()
	{
		foreach (var tel in telemetrySources)
		{
			if (!playbackMode)
			{
				if (Configuration.playbackFile.Length > 0)
					tel.Record();
			}
			else if (!tel.Verify() && !telemetryMismatchOccured)
			{
				telemetryMismatchOccured = true;
				UnityEngine.Debug.LogError("Telemetry mismatch at frame " + Game.Frame.frameCount + ": " + tel.info);
			}
		}
	}
	
	/// <summary>
	/// Registers the handler on every source whose value type is T and whose name matches; the
	/// failed cast skips other types, and with no match nothing is registered.
	/// </summary>
	public static void RegisterTelemetryHandler<T>(string name, TelemetryRecorder.IConsumer<T> handler)
	{
		for (int i=0; i<telemetrySources.Count; i++)
		{
            var tel = telemetrySources[i] as TelemetryRecorder.Source<T>;
            if (tel != null)
            {
                if (tel.name == name)
                    tel.RegisterHandler(handler);
            }
		}
	}
};
