/*
 * On Start, writes either the Chinese or English string and its font size into a Text or a
 * TextMesh on the same object, following Manager._Manager.IsChinese, which Manager sets in Awake,
 * before any Start runs.
 */
using UnityEngine;
using UnityEngine.UI;
public class LanguageCtrl : MonoBehaviour
{
    /// <summary>
    /// Selects which component is fetched and written; the other reference stays null.
    /// </summary>
    public bool IsTextMesh;
    public string Chinese;
    public int ChineseFontSize;
    public string English;
    public int EnglishFontSize;

    private Text TextComponent;
    private TextMesh TextMeshComponent;

    void Start()
    {

        if (!IsTextMesh)
        {
            TextComponent = GetComponent<Text>();
        }
        else
        {
            TextMeshComponent = GetComponent<TextMesh>();
        }

        if (Manager._Manager.IsChinese)
        {
            if (!IsTextMesh)
            {
                TextComponent.text = Chinese;
                TextComponent.fontSize = ChineseFontSize;
            }
            else
            {
                TextMeshComponent.text = Chinese;
                TextMeshComponent.fontSize = ChineseFontSize;
            }

        }
        else
        {
            if (!IsTextMesh)
            {
                TextComponent.text = English;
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
