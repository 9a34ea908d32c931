/*
 * Mirrors a slider's value into plus, minus and an optional second plus label, and pushes the
 * scaled amounts to the button's GvGMenuBouryaku or GvGAddParametorNaisei. Start subscribes to
 * value changes and draws once as if the value were 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class GvGSlider : MonoBehaviour {

    // 参照するスライダー変数
    public Slider slider;

    //パラメータ値用数値
    public Text plus;
    public Text plus2;
    public Text minus;

    //パラメータ取得ボタン取得用
    public GameObject btn;

    //hpの掛け算フラグ
    public bool hpFlg;

    //変動パラメータ初期化
    public float xPlusValue = 1f;
    public float xMinusValue = 10f;

    void Start() {
        // The lambda reads the hpFlg field on each change, so later edits to that field apply.
        slider.onValueChanged.AddListener((float value) => onValueChanged(value, hpFlg));
        onValueChanged(1, hpFlg);
    }

    // スライダーから値が送られてきたら表示を変更する
    void onValueChanged(float value, bool hpFlg) {

        // E.g. value 3 with the default factors gives +3 and -30; with hpFlg set, the second plus
        // label shows +30.
        float intPlus = value * xPlusValue;
        float intMinus = value * xMinusValue;

        //パラメータ以外の表示系
        plus.text = "+" + intPlus;
        if (plus2 != null) {
            if (hpFlg) {
                plus2.text = "+" + (intPlus * 10);
            } else {
                plus2.text = "+" + intPlus;
            }
        }
        minus.text = "-" + intMinus;

        //加算値計算用
        if (btn.GetComponent<GvGMenuBouryaku>()) {
            btn.GetComponent<GvGMenuBouryaku>().minus = intMinus;
            btn.GetComponent<GvGMenuBouryaku>().plus = intPlus;
        } else if (btn.GetComponent<GvGAddParametorNaisei>()) {
            btn.GetComponent<GvGAddParametorNaisei>().minus = intMinus;
            btn.GetComponent<GvGAddParametorNaisei>().plus = intPlus;
        }
    }
}
