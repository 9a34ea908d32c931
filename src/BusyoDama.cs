/*
 * Keeps one busyo dama count in a singleton created on first access, loaded from
 * PreviewLabs.PlayerPrefs under KEY and held through SecureValue's Mask. Every change goes through
 * set, which updates the cache and the saved key, and flushes when asked. It also sends the new
 * count through DataRegister, but only when the device reports network reachability. add and sub
 * read through get and write back through set.
 */
using UnityEngine;

/*
 * 武将玉
 */
public class BusyoDama : SecureValue {
    private const string KEY = "busyoDama";

    private int busyoDama;

    // ---- コンストラクタ ----
    public BusyoDama() {
        BusyoDamaNum = PreviewLabs.PlayerPrefs.GetInt(KEY);
    }

    // ---- プロパティ ----
    private int BusyoDamaNum {
        get { return Mask(busyoDama); }
        set { busyoDama = Mask(value); }
    }

    // ---- シングルトン ----
    private static BusyoDama getInstance() {
        if (instance == null) {
            instance = new BusyoDama();
        }

        return instance;
    }

    private static BusyoDama instance = null;

    // ---- メソッド ----
    public static int get() {
        return getInstance().BusyoDamaNum;
    }

    public static void set(int num, bool isForceFlash = true) {
        getInstance().BusyoDamaNum = num;

        PreviewLabs.PlayerPrefs.SetInt(KEY, num);
        if (isForceFlash) {
            PreviewLabs.PlayerPrefs.Flush(false);
        }

        if (Application.internetReachability != NetworkReachability.NotReachable) {
            DataRegister.UpdateBusyoDama(num);
        }
    }

    // 加算
    public static int add(int num, bool isForceFlash = true) {
        int ret = BusyoDama.get() + num;
        BusyoDama.set(ret, true);

        return ret;
    }

    // 減算
    public static int sub(int num, bool isForceFlash = true) {
        // Floored at zero: holding 3, sub(5) yields 0, not -2.
        int ret = Mathf.Max(0, BusyoDama.get() - num);
        BusyoDama.set(ret, true);

        return ret;
    }
}
