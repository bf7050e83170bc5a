using System;

namespace GarvoBex
{
    /// <summary>
    /// What the channel controls and the recorder ask of the main window.
    /// </summary>
    public interface AudioInterface
    {
        ChipInfo GetChipInfo();

        RtSettings GetRtSettings();

        void UpdatePreview();

        void UpdateLog(String log);

        bool RecordPrepare();

        void RecordCleanUp();

        bool PushRecordData(byte[] data, int count);
    }

    public interface AlarmInterface
    {
        void HandleAlarm(AlarmLevel level, String text);

        void HandleAlarm(AlarmLevel level, String format, params object[] objects);
    }

    /// <summary>
    /// The steps of a recording, in the order mBackgroundWorkerDoWork runs them.
    /// </summary>
    public interface RecordInterface
    {
        PrivevioStatus Prepare();

        PrivevioStatus Query();

        PrivevioStatus Setup(SampleConfig config, string url);

        PrivevioStatus TunePlaybackVolume(int volume, bool waitResponse);

        PrivevioStatus StartRecord();

        PrivevioStatus Record();

        void StopRecord();

        void CleanUp();
    }
}
