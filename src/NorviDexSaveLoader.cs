using System;
using System.Collections;
using Thrift.Transport;
using com.selsario.services;

/// <summary>
/// Yieldable download of the cloud save: the constructor starts the work, and MoveNext stays true
/// until it finishes. Afterwards save holds the save, or null when the server has none, and Error
/// is set when the pull failed.
/// </summary>
public class NorviDexSaveLoader : IEnumerator
{
    private bool _isDone;
    public string Error = null;
    public NetworkModel.GoogleSave save;

    public NorviDexSaveLoader()
    {
        CoroutineStarter.StartCoroutine(Load());
    }

    public bool IsDone
    {
        get { return _isDone; }
        private set { _isDone = value; }
    }

    /// <summary>
    /// The pushed form in reverse: pulled with the current access token, decompressed, then read
    /// with Thrift.
    /// </summary>
    private IEnumerator Load()
    {
        PullSaveResponse response = null;
        yield return JcSaveServiceWorker.PullSaveData(JcLoginServiceWorker.GetAccessToken(), (result) => { response = result; });
        if (response == null || response.Result != SaveServiceResult.Success)
        {
            Error = response == null ? SaveServiceResult.Fail.ToString() : response.Result.ToString();
        }
        else if (response.SaveData != null && response.SaveData.Length > 0)
        {
            byte[] data = null;
            yield return ZipUtil.UnzipAsync(response.SaveData, bytes => { data = bytes; });
            try
            {
                save = TMemoryBuffer.DeSerialize<NetworkModel.GoogleSave>(data);
                // A save written by a newer saver version marks the save unsupported; it is then
                // not applied.
                if (Settings.saverVersion < save.Profile.Version.SaverVersion)
                    Settings.SetUnsupportedSave();
            }
            catch (Exception e)
            {
                save = null;
                Error = "error on read " + e.Message;
            }
        }
        IsDone = true;
    }
    #region Implementation of IEnumerator

    public object Current
    {
        get
        {
            return null;
        }
    }

    public bool MoveNext()
    {
        return !IsDone;
    }

    public void Reset()
    {
    }
    #endregion
}
