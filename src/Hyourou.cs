/*
 * Tracks a food count capped at MAX that regains one point every MAX_TIMER seconds. The count is
 * held in a singleton through SecureValue's Mask and mirrored to PreviewLabs.PlayerPrefs. A
 * timestamp saved under KEY_LASTTIME marks where the next point's countdown began. RestoreHyourou
 * uses that timestamp to credit time spent away and returns the seconds still left. UpdateHyourou
 * counts a caller-held timer down each frame, grants a point when it reaches zero and restamps the
 * time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/*
 * 兵糧
 */
public class Hyourou : SecureValue {
    public const int MAX = 100;
    public const float MAX_TIMER = 180.0f;

    private const string KEY = "hyourou";

    private int hyourou;

    public const string KEY_LASTTIME = "lasttime";

    // ---- コンストラクタ ----
    public Hyourou() {
        HyourouNum = PreviewLabs.PlayerPrefs.GetInt(KEY);
    }

    // ---- プロパティ ----
    private int HyourouNum {
        get { return Mask(hyourou); }
        set { hyourou = Mask(value); }
    }

    // ---- シングルトン ----
    private static Hyourou getInstance() {
        if (instance == null) {
            instance = new Hyourou();
        }

        return instance;
    }

    private static Hyourou instance = null;

    // ---- メソッド ----
    public static int get() {
        return getInstance().HyourouNum;
    }

    public static void set(int num, bool isForceFlash = true) {
        getInstance().HyourouNum = num;

        PreviewLabs.PlayerPrefs.SetInt(KEY, num);
        if (isForceFlash) {
            PreviewLabs.PlayerPrefs.Flush(false);
        }
    }

    // 加算
    public static int add(int num, bool isForceFlash = true) {
        // Only add clamps to MAX: holding 98, adding 5 stores 100. set itself stores whatever
        // value it is given.
        int ret = Mathf.Min(Hyourou.get() + num, MAX);
        Hyourou.set(ret, true);

        return ret;
    }

    // 減算
    public static int sub(int num, bool isForceFlash = true) {
        int ret = Mathf.Max(0, Hyourou.get() - num);
        Hyourou.set(ret, true);

        return ret;
    }

    // 時間更新
    public static void UpdateLastTime(bool isForceFlash = true, double offsetSec = 0) {
        System.DateTime now = System.DateTime.Now.AddSeconds(offsetSec);
        // Saved as culture-formatted text, which RestoreHyourou reads back with DateTime.Parse.
        PreviewLabs.PlayerPrefs.SetString(KEY_LASTTIME, now.ToString());
        if (isForceFlash) {
            PreviewLabs.PlayerPrefs.Flush(false);
        }
	}


	// ゲーム再開時の兵糧復活
	public static float RestoreHyourou(){
		string lastime = PreviewLabs.PlayerPrefs.GetString(KEY_LASTTIME);
		// 初めての場合
		if (lastime == null || lastime == string.Empty){
			// With no saved time the gap is about zero, so nothing is restored.
			lastime = System.DateTime.Now.ToString();
		}

		// 前回更新日時
		System.DateTime time_parse = System.DateTime.Parse(lastime);
		// 現在日時との差分を取得
		System.TimeSpan ts = System.DateTime.Now - time_parse;

		// 差分（秒）
		double totalsec = ts.TotalSeconds;
		// 回復数
		double div = totalsec / MAX_TIMER;
		int restore = (int)div;

		// 残りの時間
		int remain_sec = (int)totalsec - restore * (int)MAX_TIMER;
		// Example: 400 s away gives restore 2 with 40 s left over, so 140 s remain until the next
		// point.
		remain_sec = (int)MAX_TIMER - remain_sec;

		int restore_last = Hyourou.add(restore);
		// Reaching the cap discards the partial progress and reports a full interval.
		if (restore_last == MAX) {
			remain_sec = (int)MAX_TIMER;
		}
		// Stamping now less the seconds already toward the next point keeps the same absence
		// from being counted again, and keeps those seconds.
		Hyourou.UpdateLastTime(true, remain_sec - MAX_TIMER);

		return remain_sec;
	}

    // 自動回復処理
    public static float UpdateHyourou(Text textHyourou, Text textHyourouTimer, float timerHyourou) {
        int vit = Hyourou.get();
        // A count at or above MAX is pulled back to MAX, and the timer is held at a full interval.
        if (vit >= Hyourou.MAX) {
            if (vit > Hyourou.MAX) {
                Hyourou.set(Hyourou.MAX);
            }

            timerHyourou = MAX_TIMER;
        }
        else {
            timerHyourou -= Time.deltaTime;
            if (timerHyourou <= 0.0f) {
                vit = Hyourou.add(1, false);
                timerHyourou = MAX_TIMER;
                // Restamping keeps RestoreHyourou from counting again the time already credited
                // here.
                Hyourou.UpdateLastTime();
            }
        }

        // The timer is shown as truncated whole seconds.
        textHyourouTimer.text = string.Empty + (int)timerHyourou;
        textHyourou.text = string.Empty + vit;

        return timerHyourou;
    }
}
