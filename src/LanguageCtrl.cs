/*
 * In Start, sets this object's Text or TextMesh (IsTextMesh picks which) to the Chinese or the
 * English string and font size. The choice follows Manager.IsChinese, which Manager sets in Awake
 * from the system language. The text is not updated again after Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageCtrl : MonoBehaviour
{
    public bool IsTextMesh;
    public string Chinese;
    public int ChineseFontSize;
    public string English;
    public int EnglishFontSize;

    Text TextComponent;
    TextMesh TextMeshComponent;

    void Start()
    {
        //区分Text   和TextMesh
        if(!IsTextMesh)
        {
            // Only the component matching IsTextMesh is fetched; the other reference stays null
            // and is never used.
            TextComponent = GetComponent<Text>();
        }
        else
        {
            TextMeshComponent = GetComponent<TextMesh>();
        }

        //当是中文状态
        if(Manager._Manager.IsChinese)
        {
            if(!IsTextMesh)
            {
                //给Text赋值中文文本
                TextComponent.text = Chinese;
                //给Text赋值中文文本字体大小
                TextComponent.fontSize = ChineseFontSize;
            }
            else
            {
                TextMeshComponent.text = Chinese;
                TextMeshComponent.fontSize = ChineseFontSize;
            }
        }
        //当是英文状态
        else
        {
            if(!IsTextMesh)
            {
                //给Text赋值英文文本
                TextComponent.text = English;
                //给Text赋值英文文本字体大小
                TextComponent.fontSize = EnglishFontSize;
            }
            else
            {
                TextMeshComponent.text = English;
                TextMeshComponent.fontSize = EnglishFontSize;
            }
        }

    }


}
