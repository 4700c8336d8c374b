using UnityEngine;
using UnityEngine.UI;
public class CubeTest : MonoBehaviour
{
    /// <summary>
    /// Btn_2 starts its download through this loader.
    /// </summary>
    public Forever.LoadContentInitPanelDLL LoadContentInitPanelDLL;
    public string sss;
    public Text text;
    public Button Btn_1;
    public Button Btn_2;
    // Start is called before the first frame update
    void Start()
    {
        Btn_1.onClick.AddListener(()=> {
            text.text = "Btn_1:" + sss + " 333333333333333333333";
        });
        Btn_2.onClick.AddListener(() => {
            text.text = "Btn_2:" + sss + " cecessssssssssss";
            // The label is updated first; the call uses the default argument, so the download
            // always starts.
            LoadContentInitPanelDLL.OnClickServer();
        });
    }


}
