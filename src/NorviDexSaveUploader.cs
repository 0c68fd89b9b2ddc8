/*
 * Uploads one GoogleSave to the custom save service and can be yielded by a coroutine to wait for
 * the result. The constructor starts Upload at once, which serializes the save with Thrift,
 * compresses it, and pushes it with the current access token. MoveNext returns true until IsDone
 * is set, so the caller keeps waiting. Error stays null on success and otherwise holds the failure
 * text.
 */
using System.Collections;
using System.Collections.Generic;
using Thrift.Transport;
using com.selsario.services;

public class NorviDexSaveUploader : IEnumerator
{
    private bool _isDone;
    public string Error = null;
    /// <summary>
    /// Static, so it is shared by all uploaders; each finished upload overwrites it, and
    /// NorviDexSaveManager reads it after a successful upload.
    /// </summary>
    public static string SubmitedMD5Cache;

    public NetworkModel.GoogleSave GoogleSave;

    public NorviDexSaveUploader(NetworkModel.GoogleSave googleSave)
    {
        GoogleSave = googleSave;
        // The upload starts when the object is built, not when it is first yielded.
        CoroutineStarter.StartCoroutine(Upload());
    }

    public bool IsDone
    {
        get { return _isDone; }
        private set { _isDone = value; }
    }

    private IEnumerator Upload()
    {
        byte[] data = TMemoryBuffer.Serialize(GoogleSave);
        byte[] zippedData = null;
        yield return ZipUtil.ZipAsync(data, bytes => { zippedData = bytes; });
        // ZipAsync returns its result through the callback; null or empty output counts as a
        // compression failure, and the push is skipped.
        if (zippedData == null || zippedData.Length == 0)
        {
            Error = "eror on compress";
        }
        else
        {
            yield return JcSaveServiceWorker.PushSaveData(zippedData, JcLoginServiceWorker.GetAccessToken(), (result) =>
            {
                // Any result other than Success is stored as its text in Error.
                if (result == SaveServiceResult.Success)
                { }
                else
                    Error = result.ToString();
            });
        }
        // Set before IsDone, so a caller that resumes after waiting sees this upload's hash.
        SubmitedMD5Cache = MD5Util.GetMD5InBase64(zippedData);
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
        // True means "keep waiting"; this turns false once Upload has finished.
        return !IsDone;
    }

    public void Reset()
    {
    }
    #endregion
}
