using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
namespace Forever
{
    /// <summary>
    /// Downloads Assembly-CSharp.dll from url, writes it into the player's Managed folder, then
    /// launches the executable again and quits so the new assembly is loaded.
    /// </summary>
    public class LoadContentInitPanelDLL : MonoBehaviour
    {

        public Text text;
        public string url = "https://downloads.example/TestY/test/";
        private byte[] modelBy;

        private void Start()
        {
        }
        /// <summary>
        /// Passing false does nothing. The default runs the download.
        /// </summary>
        public void OnClickServer(bool x=true)
        {
            if (x)
            {
                text.text = Application.dataPath;
                StartCoroutine(ServerLoadDLL(url + "Assembly-CSharp.dll"));
            }
        }

        IEnumerator ServerLoadDLL(string path)
        {
            text.text = Application.dataPath;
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
                        // An empty body is treated as missing, so the existing assembly and the
                        // running game are left as they are.
                        if (modelBy.Length == 0)
                        {
                            Debug.LogWarning("Run Window->Build example Bundles first.");
                            yield break;
                        }
                        SaveDLL("Assembly-CSharp", modelBy, modelBy.Length);
                        Resources.UnloadUnusedAssets();
                    }
                    else
                    {
                        Debug.LogError(request.error);
                    }
                }
            }
        }

        private void SaveDLL(string fileName, byte[] bytes, int count)
        {
            // In a player build dataPath is the _Data folder, whose Managed subfolder holds the
            // game's assemblies.
            string path = Application.dataPath;
            text.text = path;
            FileInfo file = new FileInfo(path + "/Managed/" + fileName + ".dll");
            if (file.Exists)
            {
                file.Delete();
            }
            //直接存储dll文件到固定路径 Managed/ 
            FileStream fs = file.Create();
            fs.Write(bytes, 0, count);
            fs.Flush();
            fs.Close();
            fs.Dispose();
            Debug.Log(fileName + "下载并存储完成");

            // Removes the last segment of dataPath to reach the executable's folder. For example,
            // C:/Game/Game_Data with productName Game gives C:/Game/Game.exe.
            Process.Start(Application.dataPath.Substring(0, Application.dataPath.LastIndexOf("/")) + "/" + Application.productName+ ".exe");
            // Quit comes after the new process is launched, so the copy on disk is what runs next.
            Application.Quit();
        }

        /// <summary>
        /// Writes restart.bat one folder above dataPath from the lines in strs, quits, then opens
        /// that batch file.
        /// </summary>
        private void ReStart()
        {

            

            ///拼接bat命令

            string[] strs ={"@echo off",

                "echo wscript.sleep 50 > sleep.vbs",

                "start /wait sleep.vbs",         

                "start /d \"{0}\" {1}",

                "del /f /s /q sleep.vbs",

                "exit" };

            string path = Application.dataPath+"/../";

            List<string> exeFile = new List<string>();

            foreach (string ss in new List<string>(System.IO.Directory.GetFiles(Application.dataPath + "/../", "*.exe", System.IO.SearchOption.TopDirectoryOnly)))

            {
                string da = Application.dataPath;
                da = da.Remove(da.LastIndexOf("/")) + "/";
                UnityEngine.Debug.LogError(da);

                string exeName = System.IO.Path.GetFileName(ss);
                strs[3] = string.Format(strs[3], da, exeName);
                Application.OpenURL(path);
            }



            // The file is deleted first, because OpenWrite alone would keep old bytes past the new
            // end.
            string newPath = Application.dataPath + "/../restart.bat";
            if (File.Exists(newPath))
            {
                File.Delete(newPath);
            }

            using (FileStream fs = File.OpenWrite(newPath))
            {
                using (StreamWriter writer = new StreamWriter(fs, System.Text.Encoding.GetEncoding("UTF-8")))
                {
                    foreach (string s in strs)
                    {
                        writer.WriteLine(s);
                    }
                    writer.Close();
                }

            }
            Application.Quit();
            Application.OpenURL(newPath);

        }

    }
}
