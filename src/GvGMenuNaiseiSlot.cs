/*
 * Sets up the territory layout screen for the castle of one slot button. It fills the
 * existing-castle panel with that castle's stats and turns every tile under Naisei's "Preview"
 * object back into a dimmed empty tile. Then it marks the "shiro" tile as the castle and marks
 * each tile named by a fort id as a built fort. Every tile receives this slot's gvgShiro and
 * wipFlg. The castle tile's GvGMenuNaiseiArea.OnClick is then called, so the castle starts out
 * selected and its panel filled. Fort sprites come from getToridePrefabPath, which sorts fort HP
 * into three size bands.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 国主専用国盛り画面（砦配置編集画面）とスロットボタンをクリック時、動的にUI動作制御する
/// </summary>
public class GvGMenuNaiseiSlot : MonoBehaviour
{
    public GvGShiro gvgShiro;
    /// <summary>
    /// The forts built in this slot's castle. Each GvGTorideId must match the name of a child under
    /// Preview.
    /// </summary>
    public List<GvGToride> gvgTorideList = new List<GvGToride>();
    public string  gvgStageName;
    public GameObject Naisei;
    public GameObject ShiroUp;
    public GameObject Exist;
    /// <summary>
    /// Copied to every tile on click. When true, the tiles open the castle-upgrade panel.
    /// </summary>
    public bool wipFlg = false;
    public int sumHp = 0;

    /// <summary>
    /// スロットボタンクリック
    /// </summary>
    public void OnClick()
    {
        // The decide sound is picked by indexing the AudioSource components on "SEController" with
        // AppSE.SE_DECIDE, so that object needs more sources than that index.
        AudioSource[] audios = GameObject.Find("SEController").GetComponents<AudioSource>();
        audios[(int)AppSE.SE_DECIDE].Play();

        // 「既に組立済みの城」部分の情報を設定
        Exist.transform.Find("Name").transform.Find("Value").GetComponent<Text>().text = gvgStageName;
        Exist.transform.Find("Hp").transform.Find("Value").GetComponent<Text>().text = this.gvgShiro.HP.ToString();
        Exist.transform.Find("Atk").transform.Find("Value").GetComponent<Text>().text = this.gvgShiro.ATK.ToString();
        Exist.transform.Find("Dfc").transform.Find("Value").GetComponent<Text>().text = this.gvgShiro.DFC.ToString();
        Slider hpSlider = Exist.transform.Find("HpSlider").GetComponent<Slider>();
        Slider atkSlider = Exist.transform.Find("AtkSlider").GetComponent<Slider>();
        Slider dfcSlider = Exist.transform.Find("DfcSlider").GetComponent<Slider>();
        // These are the same caps as in the castle branch of GvGMenuNaiseiArea.OnClick. They are
        // set before the values because a Slider clamps its value to its range.
        hpSlider.maxValue = 100000f;
        atkSlider.maxValue = 5000f;
        dfcSlider.maxValue = 5000f;
        hpSlider.value = this.gvgShiro.HP;
        atkSlider.value = this.gvgShiro.ATK;
        dfcSlider.value = this.gvgShiro.DFC;

        GameObject Preview = Naisei.transform.Find("Preview").gameObject;

        Color grey = new Color(1.0f, 1.0f, 1.0f, 60.0f / 255.0f);
        string tilePath = "Prefabs/Naisei/Bldg/Sprite/tile";
        // 「城」以外のボタンを初期化
        foreach (Transform bldg in Preview.transform) {
            if (bldg.name != "shiro") {
                // 画像
                bldg.GetComponent<Image>().sprite = Resources.Load(tilePath, typeof(Sprite)) as Sprite;
                // サイズ
                RectTransform rt = bldg.GetComponent<RectTransform>();
                rt.sizeDelta = new Vector2(400, 110);
                // 画像透明度
                var img = bldg.GetComponent<Image>();
                img.color = grey;
                // 砦かどうかのフラグ
                bldg.GetComponent<GvGMenuNaiseiArea>().torideFlg = false;
                // 画面の親アクティブスロットボタンというGameObject
                bldg.GetComponent<GvGMenuNaiseiArea>().slot = gameObject;
            }
            GameObject confirm = Naisei.transform.Find("Right").transform.Find("New").gameObject;
            // wipFlg is copied to every tile, the castle included, so all of them choose the same
            // panel when clicked.
            if (wipFlg) {
                bldg.GetComponent<GvGMenuNaiseiArea>().wipFlg = true;
            } else {
                bldg.GetComponent<GvGMenuNaiseiArea>().wipFlg = false;
            }
        }

        // 「城」のボタンを初期化
        Color tmp_gray = new Color(1.0f, 1.0f, 1.0f, 60.0f / 255.0f);
        Color tmp_keikou = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        // Clears any leftover blinking highlight. Since torideFlg was already cleared above,
        // former fort tiles turn grey as well. Every tile also gets this slot's gvgShiro, which
        // the new-fort panel receives when an empty tile is clicked.
        foreach (Transform bldg in Preview.transform) {
            if (bldg.gameObject.GetComponent<ImageBlinker>()) {
                Destroy(bldg.gameObject.GetComponent<ImageBlinker>());
                if (bldg.gameObject.GetComponent<GvGMenuNaiseiArea>().shiroFlg || bldg.gameObject.GetComponent<GvGMenuNaiseiArea>().torideFlg) {
                    bldg.gameObject.GetComponent<Image>().color = tmp_keikou;
                } else {
                    bldg.gameObject.GetComponent<Image>().color = tmp_gray;
                }
            }
            bldg.GetComponent<GvGMenuNaiseiArea>().gvgShiro = this.gvgShiro;
        }

        GameObject shiro = Preview.transform.Find("shiro").gameObject;

        // 「既に組立済みの城」部分の画像と情報を設定
        shiro.GetComponent<Image>().sprite = transform.Find("Image").GetComponent<Image>().sprite;
        shiro.GetComponent<GvGMenuNaiseiArea>().shiroFlg = true;
        shiro.GetComponent<GvGMenuNaiseiArea>().gvgStageName = gvgStageName;
        shiro.GetComponent<GvGMenuNaiseiArea>().OnClick();
        
        // 「既に組み立てられた城」の画面の親アクティブスロットボタンというGameObject
        if (!wipFlg) {
            // Normally the slot reference goes to the Exist panel's Confirm. In upgrade mode it
            // goes to ShiroUp's Confirm (when ShiroUp is assigned) and to the castle tile, whose
            // OnClick passes it on when clicked again.
            Exist.transform.Find("Confirm").GetComponent<GvGAddParametorNaisei>().slot = gameObject;
        } else {
            if (ShiroUp != null) {
                ShiroUp.transform.Find("Confirm").GetComponent<GvGAddParametorNaisei>().slot = gameObject;
            }
            shiro.GetComponent<GvGMenuNaiseiArea>().slot = gameObject;
        }

        Color keikou = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        // 砦を初期化
        foreach (GvGToride gvgToride in gvgTorideList)
        {
            // Find returns null when no tile is named after the fort id, and the .gameObject that
            // follows then throws.
            GameObject toride = Preview.transform.Find(gvgToride.GvGTorideId.ToString()).gameObject;
            string prefabPath = getToridePrefabPath(gvgToride.HP);
            toride.GetComponent<Image>().sprite = Resources.Load(prefabPath, typeof(Sprite)) as Sprite;
            toride.GetComponent<Image>().color = keikou;
            // サイズ
            RectTransform rt = toride.GetComponent<RectTransform>();
            // Built forts are drawn at 350x150 and fully opaque, replacing the empty-tile size of
            // 400x110 set above.
            rt.sizeDelta = new Vector2(350, 150);
            GvGMenuNaiseiArea gvgMenuArea = toride.GetComponent<GvGMenuNaiseiArea>();
            gvgMenuArea.gvgToride = gvgToride;
            gvgMenuArea.torideFlg = true;
        }
    }

    /// <summary>
    /// 砦HPからPrefabのパスを取得
    /// </summary>
    public static string getToridePrefabPath(int torideHP)
    {
        // HP is read as a share of 10000. Below 40% gives the small sprite, 40% up to 80% gives
        // the medium one, and 80% or more gives the large one. For example, 3999 gives 39.99% and
        // kassenTrd_s, 5000 gives 50% and kassenTrd_m, and 8000 gives 80% and kassenTrd_l.
        // Negative HP also gives the small sprite.
        float percentage = torideHP / 10000f * 100f;

        string res = "Prefabs/Kassen/kassenTrd_s";
        if ( 40 <= percentage && percentage < 80) {
            res = "Prefabs/Kassen/kassenTrd_m";
        } else if (80 <= percentage) {
            res = "Prefabs/Kassen/kassenTrd_l";
        }
        return res;
    }
}
