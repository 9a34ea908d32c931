/*
 * Drives the click on one building tile of the territory layout screen. A tile under "Mask" passes
 * the click to the tile of the same name under "Preview". A Preview tile moves the blinking
 * highlight and fills one of three side panels found under the grandparent's "Right" object.
 * GvGMenuNaiseiSlot sets the flags on every tile before it calls OnClick, and these flags pick the
 * panel: wipFlg picks the castle-upgrade panel, torideFlg or shiroFlg picks the existing-building
 * panel, and an unflagged tile picks the new-fort panel. The chosen GvGToride or GvGShiro and the
 * slot object go to that panel's GvGAddParametorNaisei component, and then its paramInit or
 * paramInitNew is called.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 国盛り画面の配置、砦、城を動的に読み込んだ場合、
/// その砦、城のインスタンスのクリックする時の動的に制御処理
/// </summary>
public class GvGMenuNaiseiArea : MonoBehaviour
{
    /// <summary>
    /// Marks the tile as a built fort. OnClick then fills the existing-building panel from
    /// gvgToride, and the highlight reset keeps this tile fully opaque instead of greying it.
    /// </summary>
    public bool torideFlg = false;
    /// <summary>
    /// Marks the tile as the castle. It is read the same way as torideFlg, but the data comes from
    /// gvgShiro and gvgStageName.
    /// </summary>
    public bool shiroFlg = false;
    public GvGToride gvgToride;
    public GvGShiro gvgShiro;
    public string gvgStageName;
    /// <summary>
    /// When true, every click opens the castle-upgrade panel and highlights the "shiro" sibling
    /// rather than this tile.
    /// </summary>
    public bool wipFlg = false;
    /// <summary>
    /// The slot button object currently shown. It is passed on to the confirm components of the
    /// new-fort and castle-upgrade panels.
    /// </summary>
    public GameObject slot;

    /// <summary>
    /// 砦と城の領域のクリック事項
    /// </summary>
    public void OnClick()
    {
        // All three panels are looked up by fixed child names on every click. If a child is
        // missing, Find returns null and the rest of the chain throws.
        GameObject exist = transform.parent.parent.Find("Right").transform.Find("Exist").gameObject;
        GameObject confirm = transform.parent.parent.Find("Right").transform.Find("New").gameObject;
        GameObject confirmShiro = transform.parent.parent.Find("Right").transform.Find("ShiroUp").gameObject;
        // Mask側の建物をクリックしたらPreview側の同名の建物の処理に回す
        if (transform.parent.name == "Mask") {
            // Preview must hold a tile with the same name as this Mask tile, and that tile must
            // carry this component. The forwarded call then runs the full logic there.
            transform.parent.parent.Find("Preview").transform.Find(gameObject.name).GetComponent<GvGMenuNaiseiArea>().OnClick();
        } else {
            // An alpha of 60/255 dims empty tiles, while keikou is fully opaque for built fort and
            // castle tiles.
            Color grey = new Color(1.0f, 1.0f, 1.0f, 60.0f / 255.0f);
            Color keikou = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            if (!wipFlg) {
                //「城」のボタンを初期化
                foreach (Transform bldg in transform.parent) {
                    // Only tiles that are blinking now get reset. Their color goes back to opaque
                    // if they are a fort or the castle, or to grey if they are empty ground.
                    if (bldg.gameObject.GetComponent<ImageBlinker>()) {
                        Destroy(bldg.gameObject.GetComponent<ImageBlinker>());
                        if (bldg.gameObject.GetComponent<GvGMenuNaiseiArea>().shiroFlg || bldg.gameObject.GetComponent<GvGMenuNaiseiArea>().torideFlg) {
                            bldg.gameObject.GetComponent<Image>().color = keikou;
                        } else {
                            bldg.gameObject.GetComponent<Image>().color = grey;
                        }
                    }
                }

                //　クリックしてるやつを選択状態に
                gameObject.AddComponent<ImageBlinker>();

                // In the fort branch the bars are capped at 10000 HP, 1000 ATK and 1000 DFC. For
                // example, a fort with 2500 HP shows its HP bar a quarter full.
                if (torideFlg) {
                    exist.SetActive(true);
                    confirm.SetActive(false);
                    confirmShiro.SetActive(false);
                    // 砦情報取得
                    exist.transform.Find("Name").transform.Find("Value").GetComponent<Text>().text = gvgToride.GvGTorideName;
                    exist.transform.Find("Hp").transform.Find("Value").GetComponent<Text>().text = this.gvgToride.HP.ToString();
                    exist.transform.Find("Atk").transform.Find("Value").GetComponent<Text>().text = this.gvgToride.ATK.ToString();
                    exist.transform.Find("Dfc").transform.Find("Value").GetComponent<Text>().text = this.gvgToride.DFC.ToString();
                    Slider hpSlider = exist.transform.Find("HpSlider").GetComponent<Slider>();
                    Slider atkSlider = exist.transform.Find("AtkSlider").GetComponent<Slider>();
                    Slider dfcSlider = exist.transform.Find("DfcSlider").GetComponent<Slider>();
                    // Forts and castles share the Confirm component, so the target object and
                    // shiroFlg are both written on every click before paramInit(null) is called.
                    exist.transform.Find("Confirm").GetComponent<GvGAddParametorNaisei>().gvgToride = gvgToride;
                    exist.transform.Find("Confirm").GetComponent<GvGAddParametorNaisei>().shiroFlg = false;
                    // The max values are set before the values because a Slider clamps its value
                    // to its current range.
                    hpSlider.maxValue = 10000f;
                    atkSlider.maxValue = 1000f;
                    dfcSlider.maxValue = 1000f;
                    hpSlider.value = this.gvgToride.HP;
                    atkSlider.value = this.gvgToride.ATK;
                    dfcSlider.value = this.gvgToride.DFC;
                    exist.transform.Find("Confirm").GetComponent<GvGAddParametorNaisei>().paramInit(null);
                } else if (shiroFlg) {
                    exist.SetActive(true);
                    confirm.SetActive(false);
                    confirmShiro.SetActive(false);
                    // 城情報取得
                    exist.transform.Find("Name").transform.Find("Value").GetComponent<Text>().text = this.gvgStageName;
                    exist.transform.Find("Hp").transform.Find("Value").GetComponent<Text>().text = this.gvgShiro.HP.ToString();
                    exist.transform.Find("Atk").transform.Find("Value").GetComponent<Text>().text = this.gvgShiro.ATK.ToString();
                    exist.transform.Find("Dfc").transform.Find("Value").GetComponent<Text>().text = this.gvgShiro.DFC.ToString();
                    Slider hpSlider = exist.transform.Find("HpSlider").GetComponent<Slider>();
                    Slider atkSlider = exist.transform.Find("AtkSlider").GetComponent<Slider>();
                    Slider dfcSlider = exist.transform.Find("DfcSlider").GetComponent<Slider>();
                    exist.transform.Find("Confirm").GetComponent<GvGAddParametorNaisei>().gvgShiro = gvgShiro;
                    exist.transform.Find("Confirm").GetComponent<GvGAddParametorNaisei>().shiroFlg = true;
                    // Castle caps are 100000 HP and 5000 ATK/DFC. Setting the caps first matters
                    // here: a castle HP of 50000 written while the fort cap of 10000 was still in
                    // place would be clamped to 10000.
                    hpSlider.maxValue = 100000f;
                    atkSlider.maxValue = 5000f;
                    dfcSlider.maxValue = 5000f;
                    hpSlider.value = this.gvgShiro.HP;
                    atkSlider.value = this.gvgShiro.ATK;
                    dfcSlider.value = this.gvgShiro.DFC;
                    exist.transform.Find("Confirm").GetComponent<GvGAddParametorNaisei>().paramInit(null);
                } else {
                    // For an empty tile, the new-fort panel is shown and its ConfirmNew component
                    // is prepared to build a fort on this spot.
                    exist.SetActive(false);
                    confirm.SetActive(true);
                    confirmShiro.SetActive(false);
                    GvGAddParametorNaisei confirmCs = confirm.transform.Find("ConfirmNew").GetComponent<GvGAddParametorNaisei>();
                    // The tile's GameObject name is the fort id, which matches GvGMenuNaiseiSlot
                    // finding fort tiles by GvGTorideId. A non-numeric name makes Int32.Parse
                    // throw FormatException.
                    confirmCs.gvgTorideId = Int32.Parse(name);
                    confirmCs.gvgShiro = gvgShiro;
                    confirmCs.paramInitNew();
                    confirmCs.slot = slot;

                    // When provisions are below 50 and busyoDama is at least 50, the cost icon
                    // switches to the busyoDama sprite and busyoDamaFlg is set. This method only
                    // ever sets the flag to true. With 40 provisions and 30 busyoDama, nothing
                    // changes.
                    int hyourou = Hyourou.get(); // 現在の兵糧
                    // 不足を補わないといけない
                    if(hyourou < 50) {
                        int busyoDama = BusyoDama.get(); // 現在の武将玉
                        if(busyoDama >= 50) { // 武将玉が足りてるなら、武将玉で補えるよボタンを表示
                            string prefabPath = "Prefabs/Common/Sprite/busyoDama";
                            // Resources.Load returns null when no Sprite exists at that path, and
                            // the cast then gives the Image a null sprite.
                            confirm.transform.Find("minusItem").GetComponent<Image>().sprite = Resources.Load(prefabPath, typeof(Sprite)) as Sprite;
                            confirm.transform.Find("ConfirmNew").GetComponent<GvGAddParametorNaisei>().busyoDamaFlg = true;
                        }
                    }
                }
            } else {
                //「城」のボタンを初期化
                foreach (Transform bldg in transform.parent) {
                    // This is the same highlight reset as in the normal branch. It is repeated
                    // here because the castle-upgrade mode skips that branch.
                    if (bldg.gameObject.GetComponent<ImageBlinker>()) {
                        Destroy(bldg.gameObject.GetComponent<ImageBlinker>());
                        if (bldg.gameObject.GetComponent<GvGMenuNaiseiArea>().shiroFlg || bldg.gameObject.GetComponent<GvGMenuNaiseiArea>().torideFlg) {
                            bldg.gameObject.GetComponent<Image>().color = keikou;
                        } else {
                            bldg.gameObject.GetComponent<Image>().color = grey;
                        }
                    }
                }

                // In upgrade mode the castle tile blinks no matter which tile was clicked, and
                // only the ShiroUp panel is visible.
                transform.parent.Find("shiro").gameObject.AddComponent<ImageBlinker>();
                exist.SetActive(false);
                confirm.SetActive(false);
                confirmShiro.SetActive(true);
                // On a tile without shiroFlg, the ShiroUp panel is shown but its fields keep
                // whatever values they held before.
                if (shiroFlg) {
                    confirmShiro.transform.Find("Name").transform.Find("Value").GetComponent<Text>().text = gvgStageName;
                    confirmShiro.transform.Find("Hp").transform.Find("Value").GetComponent<Text>().text = gvgShiro.HP.ToString();
                    Slider hpSlider = confirmShiro.transform.Find("HpSlider").GetComponent<Slider>();
                    GvGAddParametorNaisei confirmCs = confirmShiro.transform.Find("Confirm").GetComponent<GvGAddParametorNaisei>();
                    confirmCs.gvgShiro = gvgShiro;
                    confirmCs.shiroFlg = true;
                    // The HP bar is capped at GvGShiro.MIN_HP (500), the HP at which IsBuilt turns
                    // true. A castle at 250 HP shows half full, and one at 500 or more shows full.
                    hpSlider.maxValue = GvGShiro.MIN_HP;
                    hpSlider.value = this.gvgShiro.HP;
                    confirmShiro.transform.Find("Confirm").GetComponent<GvGAddParametorNaisei>().slot = slot;
                    confirmShiro.transform.Find("Confirm").GetComponent<GvGAddParametorNaisei>().paramInit(null);
                }
            }
        }
    }
}
