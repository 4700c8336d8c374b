using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
namespace Forever
{
    /// <summary>
    /// Loads a GameObject from StreamingAssets/Test/&lt;nameS&gt;.ab when that file exists,
    /// otherwise downloads the bundle to that path.
    /// </summary>
    public class LoadContentInitPanel : MonoBehaviour
    {

        AssetBundle BundleModel;
        private byte[] modelBy;
        public string nameS = "cube";
        public string nameL = "cube";
        public string url = "https://downloads.example/TestY/test/";
        
        private void Start()
        {
        }
        public void OnClickServer()
        {
            // The file's presence picks the path. The download branch only saves the file, so
            // nothing appears until a later click loads it locally.
            FileInfo file = new FileInfo(Application.streamingAssetsPath + "/Test/" + nameS + ".ab");
            if (file.Exists)
                StartCoroutine(LocalLoadAssetBundle(nameL, Application.streamingAssetsPath + "/Test/" + nameS + ".ab"));
            else
                StartCoroutine(ServerLoadAssetBundle(nameS, url + nameS + ".ab"));
        }

        IEnumerator LocalLoadAssetBundle(string name, string path)
        {
            using (UnityEngine.Networking.UnityWebRequest request = UnityEngine.Networking.UnityWebRequestAssetBundle.GetAssetBundle(path))
            {
                // The request is not yielded on directly. The loop below checks isDone once per
                // frame and logs progress.
                request.SendWebRequest();
                while (!request.isDone)
                {
                    Debug.Log("Local:" + request.downloadProgress);
                    yield return 1;
                }
                if (request.isDone)
                {
                    if (string.IsNullOrEmpty(request.error))
                    {
                        BundleModel = UnityEngine.Networking.DownloadHandlerAssetBundle.GetContent(request);
                        if (BundleModel == null)
                        {
                            Debug.LogWarning("Run Window->Build example Bundles first.");
                            yield break;
                        }
                        // The asset is looked up by nameL, which may differ from the bundle file
                        // name nameS.
                        Instantiate(BundleModel.LoadAsset<GameObject>(name));
                        // Unload(false) releases the bundle but keeps the instance just created
                        // and the assets it uses.
                        BundleModel.Unload(false);
                        // This then frees loaded assets that no object references any more.
                        Resources.UnloadUnusedAssets();
                    }
                    else
                    {
                        Debug.LogError(request.error);
                    }
                }
            }
        }

        IEnumerator ServerLoadAssetBundle(string name, string path)
        {
            using (UnityEngine.Networking.UnityWebRequest request = UnityEngine.Networking.UnityWebRequest.Get(path))
            {
                request.SendWebRequest();
                while (!request.isDone)
                {
                    Debug.Log("Server:" + request.downloadProgress);
                    yield return 1;
                }
                if (request.isDone)
                {
                    if (string.IsNullOrEmpty(request.error))
                    {
                        modelBy = request.downloadHandler.data;
                        // An empty body is treated as no bundle on the server, and nothing is
                        // written.
                        if (modelBy.Length == 0)
                        {
                            Debug.LogWarning("Run Window->Build example Bundles first.");
                            yield break;
                        }
                        SaveAssetBundle(name, modelBy, modelBy.Length);
                        Resources.UnloadUnusedAssets();
                    }
                    else
                    {
                        Debug.LogError(request.error);
                    }
                }
            }
        }

        /// <summary>
        /// Stops every coroutine on this component, so a download in progress ends without being
        /// saved.
        /// </summary>
        public void StopCoroutines()
        {
            //模拟加载触发中断卡顿
            StopAllCoroutines();
            Resources.UnloadUnusedAssets();
        }

        private void SaveAssetBundle(string fileName, byte[] bytes, int count)
        {
            // Any old file is deleted first, so Create starts from an empty file.
            FileInfo file = new FileInfo(Application.streamingAssetsPath + "/Test/" + fileName + ".ab");
            if (file.Exists)
            {
                file.Delete();
            }
            //直接存储assetbundle文件到固定路径 StreamingAssets/Test/ 
            FileStream fs = file.Create();
            fs.Write(bytes, 0, count);
            fs.Flush();
            fs.Close();
            fs.Dispose();
            Debug.Log(fileName + "下载并存储完成");
        }

    }
}
