/*
 * Keeps a list of GvG notification buttons under this GameObject in step with server data: battles
 * (kassen) on each kuni, chouryaku entries sent and received, tsuihou votes, and doumei and
 * doumeihaki proposals. Start clears the list. waitInitialize then waits for the player, the kuni
 * data and the main timer, registers one refresh callback per GvGSyncData column, and starts two
 * polling loops, one for kassen time and one for the last-login time. Kassen data comes from the
 * Photon room list or from the kassen column. Each refresh fetches a list asynchronously, drops
 * items the player already voted on where votes apply, prunes child buttons whose item is gone,
 * and reuses or instantiates one prefab per remaining item. Button kinds are told apart only by
 * each child's GameObject name, and the pause flags keep overlapping tsuihou or doumei requests
 * from running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each child of this object is one list button, and the child's GameObject name (one of the NAME_
/// constants) decides which refresh prunes, reuses or removes it.
/// </summary>
public class GvGUpdateChecker : MonoBehaviour
{
    public float intervalCheck = 10.0f;
    /// <summary>
    /// Seconds between updateLastLogin calls in updateLoginTime; the first call happens at once.
    /// </summary>
    public float intervalLogin = 600f;
    public float intervalInit = 3.0f;
    /// <summary>
    /// Seconds between polls in updateCheckKassenTime, which adds or removes buttons when kassen
    /// time starts or ends.
    /// </summary>
    public float intervalCheckKassenTime = 1.0f;
    public float intervalCheckChouryaku = 10.0f;
    public float intervalCheckTsuihou = 10.0f;
    public float intervalCheckDoumei = 10.0f;
    public float intervalCheckDoumeihaki = 10.0f;

    /// <summary>
    /// Read once in waitInitialize: true builds kassen buttons from the Photon room list, false
    /// registers updateKassenCheckCallback on the kassen sync column instead.
    /// </summary>
    public bool isUsePhotonForKassenCheck = true;

    /// <summary>
    /// These names are given to the instantiated buttons and then used as filters by
    /// removeAllButton and the RemoveNoExist methods, so changing one value changes which buttons
    /// each pass matches.
    /// </summary>
    const string NAME_KASSEN = "kassen";
    const string NAME_KASSEN_DEFENCE = "kassen_defence";
    const string NAME_KASSEN_DOUMEI = "kassen_doumei";
    const string NAME_KASSEN_DEFENCE_DOUMEI = "kassen_defence_doumei";
    /// <summary>
    /// Public so callers can pass them to RemoveBouryakuButton and RemoveGaikouButton, which
    /// compare the name against these values.
    /// </summary>
    public const string NAME_CHOURYAKU_FROM = "chouryaku_from";
    public const string NAME_CHOURYAKU_TO = "chouryaku_to";
    public const string NAME_TSUIHOU = "tsuihou";
    public const string NAME_DOUMEI = "doumei";
    public const string NAME_DOUMEIHAKI = "doumeihaki";
    const string PATH_SLOT_DEFENCE = "Prefabs/GvG/SlotDefence";
    const string PATH_SLOT_ATTACK = "Prefabs/GvG/SlotAttack";
    /// <summary>
    /// From and To share one prefab, and GvGChouryakuButton.Type tells them apart; only the To list
    /// sets it.
    /// </summary>
    const string PATH_SLOT_CHOURYAKU_FROM = "Prefabs/GvG/SlotChouryaku";
    const string PATH_SLOT_CHOURYAKU_TO = "Prefabs/GvG/SlotChouryaku";
    const string PATH_SLOT_TSUIHOU = "Prefabs/GvG/SlotTsuihou";
    const string PATH_SLOT_DOUMEI = "Prefabs/GvG/SlotDoumei";
    const string PATH_SLOT_DOUMEIHAKI = "Prefabs/GvG/SlotDoumeihaki";

    GvGDataStore gvgDataStore;

    private GameObject content;
    /// <summary>
    /// The kassen dictionaries last shown, one pair for normal battles and one for doumei battles,
    /// compared in updateSlotKassenButton so an unchanged state skips the rebuild; they stay null
    /// until the first successful build.
    /// </summary>
    private Dictionary<int, int> dicDefenceOld;
    private Dictionary<int, int> dicAttackOld;
    private Dictionary<int, int> dicDefenceDoumeiOld;
    private Dictionary<int, int> dicAttackDoumeiOld;
    /// <summary>
    /// Set by updateSlotKassenButton just before addKassenButton, which uses it to find the daimyo
    /// that owns each kuni.
    /// </summary>
    private List<GvGKuni> listGvGKuni;
    private KuniInfo kuniInfo;

    private GvGMainTimer gvgMainTimer;

    /// <summary>
    /// Set only from outside through IsPauseChouryaku; while true, chouryaku refreshes wait or
    /// discard their results.
    /// </summary>
    private bool isPauseChouryaku = false;
    /// <summary>
    /// True while a tsuihou request is in flight; every exit of the tsuihou chain sets it back to
    /// false.
    /// </summary>
    private bool isPauseTsuihou = false;
    /// <summary>
    /// One flag shared by the doumei and doumeihaki flows, so a request from either makes the other
    /// wait until it finishes.
    /// </summary>
    private bool isPauseDoumei = false;
    /// <summary>
    /// Room name prefixes for release and debug kassen rooms, worked out on first use in
    /// OnReceivedRoomListUpdate.
    /// </summary>
    private string prefixRoomRelease;
    private string prefixRoomDebug;

    public bool IsPauseChouryaku
    {
        set { isPauseChouryaku = value; }
    }

    void Start()
    {
        // Both singletons are needed by the coroutines; waitInitialize still waits for them to be
        // ready.
        gvgDataStore = GvGDataStore.getInstance();
        gvgMainTimer = GvGMainTimer.getInstance();
        // content must be set before removeAllButton, which returns at once while content is null.
        content = this.gameObject;
        kuniInfo = new KuniInfo();

        // null matches every child, so buttons left in the scene or prefab are cleared before the
        // first refresh.
        removeAllButton(null);
        StartCoroutine(waitInitialize());
    }

    void Update()
    {

    }

    IEnumerator waitInitialize()
    {
        // Every refresh reads MyGvGPlayer, and the kassen path needs the kuni data and the timer
        // for IsKassenTime, so nothing is registered before both conditions hold.
        yield return new WaitUntil(() => gvgDataStore.MyGvGPlayer != null && gvgDataStore.IsInitGvGKuni);
        yield return new WaitUntil(() => gvgMainTimer != null && gvgMainTimer.IsInitialized);

        // In Photon mode the room list is read once here; in the other mode the kassen sync column
        // triggers updateKassenCheck.
        if (isUsePhotonForKassenCheck)
        {
            OnReceivedRoomListUpdate();
        }
        else
        {
            GvGSyncDataManager.RegisterCallback(GvGSyncData.Column.kassen, updateKassenCheckCallback);
        }

        // Each column callback starts a single fetch coroutine, so the lists change only when
        // these callbacks fire.
        GvGSyncDataManager.RegisterCallback(GvGSyncData.Column.chouryaku, updateChouryakuFromCallback);
        GvGSyncDataManager.RegisterCallback(GvGSyncData.Column.tsuihou, updateTsuihouCallback);
        GvGSyncDataManager.RegisterCallback(GvGSyncData.Column.doumei, updateDoumeiCallback);
        GvGSyncDataManager.RegisterCallback(GvGSyncData.Column.doumeihaki, updateDoumeihakiCallback);

        // The two loops run until this GameObject is destroyed.
        StartCoroutine(updateCheckKassenTime());
        StartCoroutine(updateLoginTime());
    }

    public static GvGUpdateChecker getInstance()
    {
        // Looks the component up by its scene path; returns null when the object or the component
        // is missing.
        GameObject o = GameObject.Find("Canvas/Panel/RoomView/Content");
        if (o != null)
        {
            return o.GetComponent<GvGUpdateChecker>();
        }
        return null;
    }

    /// <summary>
    /// Static entry for other code; it does nothing when no checker is in the scene.
    /// </summary>
    public static void SetPauseFlagChouryaku(bool flag)
    {
        GvGUpdateChecker checker = getInstance();
        if (checker)
        {
            checker.IsPauseChouryaku = flag;
        }
    }

    bool IsKassenTime()
    {
        // The timer's debug flag counts as kassen time, so every kassen check below also passes
        // while that flag is set.
        return gvgMainTimer.isDebugEnableKassenAnytime || gvgMainTimer.isInKassenTime();
    }

    public void updateTsuihouCallback()
    {
        StartCoroutine(updateTsuihou());
    }

    IEnumerator updateTsuihou()
    {
        // updateTsuihou runs one fetch. The loop only repeats while paused or in kassen time,
        // checking once a second, and the break after the request ends the coroutine.
        yield return new WaitUntil(() => gvgDataStore.MyGvGPlayer != null);

        while (this.gameObject)
        {
            if (isPauseTsuihou || IsKassenTime())
            {
                yield return new WaitForSeconds(1);
                continue;
            }
            // The pause flag stays set until the request finishes, so a second callback in the
            // meantime just waits instead of sending an overlapping request. The error branches and
            // updateSlotTsuihouButton clear it again.
            isPauseTsuihou = true;

            // Fetches tsuihou entries for the player's daimyo; the results come back in the
            // callback.
            GvGDataStore.getInstance().getTsuihouListForSameDaimyo(gvgDataStore.MyGvGPlayer.GvGDaimyoId, (error, list) =>
            {
                if (error != null)
                {
                    Debug.Log(error.ErrorMessage);
                    isPauseTsuihou = false;
                    return;
                }
                // Non-empty lists need the target players' data for the button captions and a vote
                // filter before the buttons are built.
                if (list.Count > 0)
                {
                    List<string> listPlayer = new List<string>();
                    foreach (GvGBouryaku bouryaku in list)
                    {
                        listPlayer.Add(bouryaku.TargetUserId);
                    }
                    // The target user ids are collected in list order, so duplicates are requested
                    // again as they stand.
                    GvGDataStore.getGvGPlayerListAsyncFromUserId(listPlayer, (e, listGvGPlayer) =>
                    {
                        if (e != null)
                        {
                            Debug.Log("get playerinfo error");
                            isPauseTsuihou = false;
                            return;
                        }
                        // Clearing of isPauseTsuihou passes on to updateSlotTsuihouButton at the
                        // end of this chain.
                        StartCoroutine(getFilteredVoteList(list, listGvGPlayer));
                    });
                }
                else
                {
                    // An empty list still runs the update, so every remaining tsuihou button is
                    // pruned and the pause flag is cleared; listPlayer can be null because the
                    // loop body never runs.
                    updateSlotTsuihouButton(list, null);
                }
            });
            // A single request per callback; the loop only exists for the waiting above.
            break;
        }
    }

    /// <summary>
    /// Sends one vote query per entry at once and keeps entries the player has not voted on. Each
    /// answer, including an error, raises countCheck, and entries whose query failed are left out.
    /// Example: 3 entries with one already voted and one failed query leaves 1 entry when
    /// countCheck reaches 3.
    /// </summary>
    IEnumerator getFilteredVoteList(List<GvGBouryaku> listBouryaku, List<GvGPlayer> listPlayer)
    {
        int countCheck = 0;
        string userId = gvgDataStore.MyGvGPlayer.UserId;
        List<GvGBouryaku> listFiltered = new List<GvGBouryaku>();
        foreach (GvGBouryaku bouryaku in listBouryaku)
        {
            GvGDataStore.getGvGVoteWithTargetObjId(GvGVote.VoteType.Tsuihou, bouryaku.ObjectId, (e, listVote) =>
            {
                if (e != null)
                {
                    Debug.LogError("getFilteredVoteList: " + e.ErrorMessage);
                }
                else
                {
                    GvGVote vote = GvGVote.getPlayerVote(listVote, userId);
                    if (vote == null)
                    {
                        Debug.Log("getFilteredVoteList: add = " + bouryaku.ObjectId);
                        listFiltered.Add(bouryaku);
                    }
                    else
                    {
                        Debug.Log("getFilteredVoteList: filtered " + bouryaku.ObjectId);
                    }
                }
                countCheck++;
            });
        }
        // Waits until every callback has answered before the filtered list is used.
        yield return new WaitUntil(() => countCheck == listBouryaku.Count);
        updateSlotTsuihouButton(listFiltered, listPlayer);
    }

    public void updateChouryakuFromCallback()
    {
        StartCoroutine(updateChouryakuFrom());
        // Both directions are refreshed by the same chouryaku column callback.
        StartCoroutine(updateChouryakuTo());
    }

    IEnumerator updateChouryakuFrom()
    {
        yield return new WaitUntil(() => gvgDataStore.MyGvGPlayer != null);

        while (this.gameObject)
        {
            // No in-flight flag is set here, unlike tsuihou, so two callbacks close together can
            // both send a request.
            if (isPauseChouryaku || IsKassenTime())
            {
                yield return new WaitForSeconds(1);
                continue;
            }

            // Entries from the player's daimyo, shown as chouryaku_from buttons.
            GvGDataStore.getInstance().getChouryakuListForSameDaimyo(gvgDataStore.MyGvGPlayer.GvGDaimyoId, (error, list) =>
            {
                if (error != null)
                {
                    Debug.Log(error.ErrorMessage);
                }
                else if (isPauseChouryaku)
                {
                    // The pause can be set while the request is in flight, so it is checked again
                    // before the result is shown.
                    Debug.Log("updateChouryaku skip");
                }
                else if (list.Count > 0)
                {
                    List<string> listPlayer = new List<string>();
                    foreach (GvGBouryaku bouryaku in list)
                    {
                        listPlayer.Add(bouryaku.TargetUserId);
                    }
                    GvGDataStore.getGvGPlayerListAsyncFromUserId(listPlayer, (e, listGvGPlayer) =>
                    {
                        if (e != null)
                        {
                            Debug.Log("get playerinfo error");
                            return;
                        }
                        updateSlotChouryakuFromButton(list, listGvGPlayer);
                    });
                }
                else
                {
                    // The empty list prunes every chouryaku_from button; null player data is fine
                    // because the loop body does not run.
                    updateSlotChouryakuFromButton(list, null);
                }
            });
            // A single request per callback.
            break;
        }
    }

    IEnumerator updateChouryakuTo()
    {
        yield return new WaitUntil(() => gvgDataStore.MyGvGPlayer != null);

        while (this.gameObject)
        {
            // This request is sent even during kassen time or pause, since only the pause is
            // checked, in the callback, and updateSlotChouryakuToButton has no kassen check.
            GvGDataStore.getInstance().getChouryakuListForSameUser(gvgDataStore.MyGvGPlayer.UserId, (error, list) =>
            {
                if (error != null)
                {
                    Debug.Log(error.ErrorMessage);
                }
                else if (isPauseChouryaku)
                {
                    Debug.Log("updateChouryaku skip");
                }
                else
                {
                    updateSlotChouryakuToButton(list);
                }
            });
            break;
        }
    }

    void updateKassenCheckCallback()
    {
        StartCoroutine(updateKassenCheck());
    }

    /// <summary>
    /// Makes one check and stops; outside kassen time it does nothing, and removal of old kassen
    /// buttons is left to updateCheckKassenTime.
    /// </summary>
    IEnumerator updateKassenCheck()
    {
        while (this.gameObject)
        {
            if (IsKassenTime())
            {
                // Gives two pairs of dictionaries keyed by kuni id, one for normal battles and one
                // for doumei battles.
                gvgDataStore.checkKassenStatus((error, dicDefence, dicAttack, dicDefenceDoumei, dicAttackDoumei) =>
                {
                    if (error != null)
                    {
                        Debug.Log(error.ErrorMessage);
                    }
                    else
                    {
                        updateSlotKassenButton(dicDefence, dicAttack);
                        // The doumei pair gets its own button names and its own remembered
                        // dictionaries through isDoumei.
                        updateSlotKassenButton(dicDefenceDoumei, dicAttackDoumei, true);
                    }
                });
            }
            break;
        }
        yield break;
    }

    IEnumerator updateCheckKassenTime()
    {
        // Starts false, so a first pass outside kassen time does not schedule the reset below.
        bool isKassenTimeOld = false;

        while (this.gameObject)
        {
            bool isKassenTime = IsKassenTime();
            if (!isKassenTime)
            {
                // Runs on every poll outside kassen time, so kassen buttons added late are removed
                // within one interval.
                removeButtonForOutsideKassenTime();

                // Only on the change from kassen time to no kassen time.
                if (isKassenTime != isKassenTimeOld)
                {
                    // Random.Range with ints excludes the upper bound, so the delay is 60 to 79
                    // seconds.
                    int seconds = 60 + UnityEngine.Random.Range(0, 20);
                    gvgDataStore.StartDelayMethod(seconds, () =>
                    {
                        GvGDataStore.resetInKassenFlag();
                    });
                }
            }
            else
            {
                // During kassen time only doumei and tsuihou buttons are cleared here;
                // chouryaku_from buttons are removed when their refresh prunes them.
                removeAllButton(NAME_DOUMEI);
                removeAllButton(NAME_TSUIHOU);
            }
            isKassenTimeOld = isKassenTime;
            yield return new WaitForSeconds(intervalCheckKassenTime);
        }
    }

    IEnumerator updateLoginTime()
    {
        while (this.gameObject)
        {
            // Called once at once and then every intervalLogin seconds until the object is gone.
            gvgDataStore.updateLastLogin();
            yield return new WaitForSeconds(intervalLogin);
        }
    }

    /// <summary>
    /// Equal means the same count and every key of dic1 in dic2 with the same value. A null side is
    /// never equal, so the first build after start always runs, while two empty dictionaries are
    /// equal.
    /// </summary>
    bool isSameDictionary(Dictionary<int, int> dic1, Dictionary<int, int> dic2)
    {
        if (dic1 == null || dic2 == null)
        {
            return false;
        }
        if (dic1.Count != dic2.Count)
        {
            return false;
        }
        foreach (int key in dic1.Keys)
        {
            if (!dic2.ContainsKey(key))
            {
                return false;
            }
            if (dic1[key] != dic2[key])
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// A null name removes every child; otherwise only children whose name matches exactly are
    /// removed.
    /// </summary>
    void removeAllButton(string name)
    {
        if (content == null)
        {
            return;
        }

        // Object.Destroy takes effect at the end of the frame, so the children stay in the
        // hierarchy, and in later loops, until then.
        foreach (Transform t in content.transform)
        {
            if (t != null)
            {
                if (name == null || name == t.name)
                {
                    UnityEngine.Object.Destroy(t.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Removes the first button of the given name whose entry has the same ObjectId. Only
    /// NAME_TSUIHOU and NAME_CHOURYAKU_TO are checked, so any other name, including null, removes
    /// nothing.
    /// </summary>
    public void RemoveBouryakuButton(string name, GvGBouryaku gvgBouryaku)
    {
        if (content == null || this.gameObject == null)
        {
            return;
        }

        foreach (Transform t in content.transform)
        {
            if (t != null)
            {
                if (name == null || name == t.name)
                {
                    string sameObjectId = null;
                    if (name == NAME_TSUIHOU)
                    {
                        GvGTsuihouButton checkTarget = t.gameObject.GetComponent<GvGTsuihouButton>();
                        if (checkTarget && checkTarget.GvGBouryaku.ObjectId == gvgBouryaku.ObjectId)
                        {
                            sameObjectId = checkTarget.GvGBouryaku.ObjectId;
                        }
                    }
                    else if (name == NAME_CHOURYAKU_TO)
                    {
                        GvGChouryakuButton checkTarget = t.gameObject.GetComponent<GvGChouryakuButton>();
                        if (checkTarget && checkTarget.GvGBouryaku.ObjectId == gvgBouryaku.ObjectId)
                        {
                            sameObjectId = checkTarget.GvGBouryaku.ObjectId;
                        }
                    }
                    // sameObjectId is only set when the ids already matched, so this test picks
                    // the matching button.
                    if (sameObjectId != null && sameObjectId == gvgBouryaku.ObjectId)
                    {
                        UnityEngine.Object.Destroy(t.gameObject);
                        Debug.Log("remove bouryaku button:" + name);
                        // Stops after one removal, so duplicates with the same ObjectId stay.
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes all four kassen button kinds and empties the remembered dictionaries.
    /// </summary>
    public void removeButtonForOutsideKassenTime()
    {
        removeAllButton(NAME_KASSEN);
        removeAllButton(NAME_KASSEN_DEFENCE);
        removeAllButton(NAME_KASSEN_DOUMEI);
        removeAllButton(NAME_KASSEN_DEFENCE_DOUMEI);

        // Clear changes the same dictionary objects kept by updateSlotKassenButton; a later empty
        // result then counts as unchanged and is skipped.
        if (dicAttackOld != null)
        {
            dicAttackOld.Clear();
        }
        if (dicDefenceOld != null)
        {
            dicDefenceOld.Clear();
        }
        if (dicDefenceDoumeiOld != null)
        {
            dicDefenceDoumeiOld.Clear();
        }
        if (dicAttackDoumeiOld != null)
        {
            dicAttackDoumeiOld.Clear();
        }
    }

    /// <summary>
    /// Builds or updates kassen buttons for one pair of dictionaries keyed by kuni id, whose values
    /// are merged numbers. isDoumei selects the doumei button names, the Doumei label and the
    /// doumei pair of remembered dictionaries.
    /// </summary>
    void updateSlotKassenButton(Dictionary<int, int> dicDefence, Dictionary<int, int> dicAttack, bool isDoumei = false)
    {
        // Same test as IsKassenTime: outside kassen time every kassen button is removed, whatever
        // the dictionaries hold.
        if (!gvgMainTimer.isDebugEnableKassenAnytime && !gvgMainTimer.isInKassenTime())
        {
            removeButtonForOutsideKassenTime();
            return;
        }

        // The normal and doumei results are compared with their own previous values, so a change
        // in one does not rebuild the other.
        var oldDefenceDictionary = isDoumei ? dicDefenceDoumeiOld : dicDefenceOld;
        var oldAttackDictionary = isDoumei ? dicAttackDoumeiOld : dicAttackOld;
        // Both sides must match to skip; a change in either rebuilds defence and attack buttons.
        if (isSameDictionary(dicDefence, oldDefenceDictionary) && isSameDictionary(dicAttack, oldAttackDictionary))
        {
            return;
        }

        // The kuni list is fetched again on each rebuild, so owners are current when buttons are
        // labelled.
        GvGDataStore.getGvGKuniAsync((e, list) =>
        {
            if (e != null)
            {
                Debug.Log(e.ErrorMessage);
            }
            else
            {
                // Must be stored before addKassenButton, which reads it to find owners.
                listGvGKuni = list;
                string name = isDoumei ? NAME_KASSEN_DEFENCE_DOUMEI : NAME_KASSEN_DEFENCE;
                addKassenButton(PATH_SLOT_DEFENCE, name, dicDefence, isDoumei);
                name = isDoumei ? NAME_KASSEN_DOUMEI : NAME_KASSEN;
                addKassenButton(PATH_SLOT_ATTACK, name, dicAttack, isDoumei);

                // Stored only on success, so a failed kuni fetch leaves the old values and the
                // next check tries again.
                if (isDoumei)
                {
                    dicDefenceDoumeiOld = dicDefence;
                    dicAttackDoumeiOld = dicAttack;
                }
                else
                {
                    dicDefenceOld = dicDefence;
                    dicAttackOld = dicAttack;
                }
            }
        });
    }

    /// <summary>
    /// Returns the first object whose GvGAttackButton matches the kuni id and player count. The
    /// list comes from RemoveNoExistButtonForKassen, which only keeps objects that have that
    /// component.
    /// </summary>
    GameObject getExistAttackButtonWithSameInfo(List<GameObject> list, int kuniId, int num)
    {
        foreach (var obj in list)
        {
            GvGAttackButton info = getInfoFromAttackButtonObject(obj);
            if (info.isSameInfo(kuniId, num))
            {
                return obj;
            }
        }

        return null;
    }

    void addKassenButton(string slotPath, string name, Dictionary<int, int> dic, bool isDoumei = false)
    {
        // Prunes buttons of this name that no longer match an entry and returns the rest for
        // reuse.
        List<GameObject> listSlot = RemoveNoExistButtonForKassen(name, dic);
        foreach (int kuniId in dic.Keys)
        {
            // Each value holds a player count and the player's daimyo id, which GvGDataStore
            // decodes.
            int playerNum = GvGDataStore.getPlayerNumFromMergeNumber(dic[kuniId]);
            int playerDaimyoId = GvGDataStore.getDaimyoIdFromMergeNumber(dic[kuniId]);
            // The owner of the kuni, which sets the icon and picks the message in
            // showKassenMessage.
            int daimyoId = GvGDataStore.getDaimyoIdByKuniId(kuniId, listGvGKuni);

            // A button is reused only when both kuni and player count match; a changed count was
            // already pruned, so a new button and message follow.
            GameObject exist = getExistAttackButtonWithSameInfo(listSlot, kuniId, playerNum);
            GameObject slot;
            if (exist == null)
            {
                slot = Instantiate(Resources.Load(slotPath)) as GameObject;
                // The message is shown only for new buttons, not for updated ones.
                showKassenMessage(kuniId, daimyoId);
            }
            else
            {
                Debug.Log("addKassenButton: update button info");
                slot = exist;
            }
            // The name must be set on reused buttons too, since the filters match on it.
            slot.name = name;

            string title = kuniInfo.getKuniName(kuniId, AppUtil.getLangId());
            // Message 297 is formatted with the player count.
            string msg = string.Format(Message.GetMessage(297), playerNum);
            updateButtonTitle(slot, daimyoId, title, msg);

            GameObject obj = slot.transform.Find("Doumei").gameObject;
            string doumeiText = string.Empty;
            // Only doumei battles get text from message 247; other buttons have the label cleared.
            if (isDoumei)
            {
                doumeiText = Message.GetMessage(247);
            }
            obj.GetComponent<Text>().text = doumeiText;

            if (content == null)
            {
                return;
            }
            // Reparenting can change the local scale, so it is set back to 1.
            slot.transform.SetParent(content.transform);
            slot.transform.localScale = new Vector2(1, 1);

            GvGAttackButton script = slot.GetComponent<GvGAttackButton>();
            // Stores the values that isSameInfo and the removal code read later.
            script.setInfo(kuniId, daimyoId, playerNum, playerDaimyoId);

            // Each kuni has an icon under KuniIconView named by its id; a missing icon makes Find
            // return null here.
            GameObject kuniIcon = GameObject.Find("KuniIconView").transform.Find(kuniId.ToString()).gameObject;
            // One animation per kuni icon; it is added only when none exists, so the defence and
            // attack lists share it.
            if (!kuniIcon.transform.Find("KassenAnim"))
            {
                string pref = "Prefabs/GvG/Common/KassenAnim";
                GameObject animPrefab = (GameObject)Resources.Load(pref);
                GameObject anim = UnityEngine.Object.Instantiate(animPrefab);
                anim.transform.SetParent(kuniIcon.transform);
                anim.transform.localScale = new Vector2(1, 1);
                anim.transform.localPosition = new Vector2(0, 20);
                anim.name = "KassenAnim";

                GvGAttackButton animButton = anim.GetComponent<GvGAttackButton>();
                // Links the animation to the list button of the first pass that created it.
                animButton.btn = slot;
            }
        }
    }

    // 対象ボタンの存在チェック、なければボタンを削除する
    List<GameObject> RemoveNoExistButtonForKassen(string name, Dictionary<int, int> dic)
    {
        // Returns an empty list when content is missing, so every entry then gets a new prefab.
        var listSlot = new List<GameObject>();
        if (content == null)
        {
            return listSlot;
        }

        // Read once here, so all children in this pass are judged the same way.
        bool isInKassen = IsKassenTime();
        foreach (Transform t in content.transform)
        {
            if (t != null)
            {
                if (name == null || name == t.name)
                {
                    bool isExist = false;
                    GvGAttackButton checkTarget = getInfoFromAttackButtonObject(t.gameObject);
                    if (checkTarget != null)
                    {
                        // A button is kept when any dictionary entry matches its kuni id and
                        // decoded player count. Example: entries for kuni 5 with 3 players keep a
                        // (5, 3) button and remove a (7, 2) button along with the animation on
                        // icon 7.
                        foreach (int kuniId in dic.Keys)
                        {
                            if (checkTarget.isSameInfo(kuniId, GvGDataStore.getPlayerNumFromMergeNumber(dic[kuniId])))
                            {
                                isExist = true;
                                break;
                            }
                        }
                    }

                    // Outside kassen time the normal kassen and defence buttons are removed even
                    // when matched; the doumei names are only removed when unmatched.
                    if (!isExist || (!isInKassen && (name == NAME_KASSEN || name == NAME_KASSEN_DEFENCE)))
                    {
                        // Read before Destroy; a child of this name without GvGAttackButton makes
                        // GetComponent return null here.
                        int kuniIdForDestroy = t.GetComponent<GvGAttackButton>().kuniId;
                        UnityEngine.Object.Destroy(t.gameObject);

                        // The kuni animation is removed with the button, so a kuni whose battle
                        // ended loses its marker.
                        if (GameObject.Find("KuniIconView").transform.Find(kuniIdForDestroy.ToString()).transform.Find("KassenAnim"))
                        {
                            UnityEngine.Object.Destroy(GameObject.Find("KuniIconView").transform.Find(kuniIdForDestroy.ToString()).transform.Find("KassenAnim").gameObject);
                        }
                    }
                    else
                    {
                        // Only matched buttons reach this list, so callers can count on each
                        // having a GvGAttackButton.
                        listSlot.Add(t.gameObject);
                    }
                }
            }
        }

        return listSlot;
    }

    /// <summary>
    /// Returns null for a destroyed or null object and for one without GvGAttackButton; Unity's
    /// bool test treats destroyed objects as false.
    /// </summary>
    GvGAttackButton getInfoFromAttackButtonObject(GameObject obj)
    {
        if(obj)
        {
            GvGAttackButton script = obj.GetComponent<GvGAttackButton>();
            if(script)
            {
                return script;
            }
        }
        return null;
    }

    void updateSlotChouryakuFromButton(List<GvGBouryaku> list, List<GvGPlayer> listPlayer)
    {
        // The prune runs first, so during kassen time every chouryaku_from button is removed
        // before the early return.
        List<GameObject> listSlot = RemoveNoExistButtonForChouryaku(NAME_CHOURYAKU_FROM, list);

        if (IsKassenTime())
        {
            // 開戦中は行わない
            return;
        }

        foreach (var bouryaku in list)
        {
            // Entries whose target player was not found are skipped and get no button.
            GvGPlayer player = GvGDataStore.getGvGPlayerFromList(bouryaku.TargetUserId, listPlayer);
            if (player == null)
            {
                Debug.Log("updateSlotChouryakuFromButton: target user is not exist");
                continue;
            }

            // 追加
            GameObject exist = getExistButtonWithSameInfo(listSlot, bouryaku);
            GameObject slot;
            if (exist == null)
            {
                // New buttons come from the shared chouryaku prefab; Type is not set here, so it
                // keeps the prefab's value.
                slot = Instantiate(Resources.Load(PATH_SLOT_CHOURYAKU_FROM)) as GameObject;
                Debug.Log("updateSlotChouryakuFromButton: create button");
            }
            else
            {
                Debug.Log("updateSlotChouryakuFromButton: update button info");
                slot = exist;
            }
            slot.name = NAME_CHOURYAKU_FROM;

            // The icon shows the daimyo the entry points to.
            int daimyoId = bouryaku.ToGvGDaimyoId;
            string kuniName = Message.GetMessage(324);
            // Message 336 is formatted with that daimyo's clan name and the target player's name.
            string msg = string.Format(Message.GetMessage(336), Daimyo.getClanName(bouryaku.ToGvGDaimyoId), player.UserName);
            updateButtonTitle(slot, daimyoId, kuniName, msg);

            // Leaving here stops the loop, so the rest of the entries are not shown.
            if (content == null)
            {
                return;
            }
            slot.transform.SetParent(content.transform);
            slot.transform.localScale = new Vector2(1, 1);

            GvGChouryakuButton script = slot.GetComponent<GvGChouryakuButton>();
            // GvGBouryaku is what the prune and reuse checks compare by ObjectId.
            script.GvGBouryaku = bouryaku;
        }
    }

    /// <summary>
    /// Builds buttons for entries addressed to the player. There is no kassen check or player
    /// lookup, so these buttons are added and kept during kassen time too.
    /// </summary>
    void updateSlotChouryakuToButton(List<GvGBouryaku> list)
    {
        List<GameObject> listSlot = RemoveNoExistButtonForChouryaku(NAME_CHOURYAKU_TO, list);

        foreach (var bouryaku in list)
        {
            GameObject exist = getExistButtonWithSameInfo(listSlot, bouryaku);
            GameObject slot;
            if (exist == null)
            {
                slot = Instantiate(Resources.Load(PATH_SLOT_CHOURYAKU_TO)) as GameObject;
                Debug.Log("updateSlotChouryakuFromButton: create button");
            }
            else
            {
                Debug.Log("updateSlotChouryakuFromButton: update button info");
                slot = exist;
            }
            slot.name = NAME_CHOURYAKU_TO;

            // The icon and message 330 use the daimyo that sent the entry.
            int daimyoId = bouryaku.FromGvGDaimyoId;
            string kuniName = Message.GetMessage(324);
            string msg = string.Format(Message.GetMessage(330), Daimyo.getClanName(bouryaku.FromGvGDaimyoId));
            updateButtonTitle(slot, daimyoId, kuniName, msg);

            if (content == null)
            {
                return;
            }
            slot.transform.SetParent(content.transform);
            slot.transform.localScale = new Vector2(1, 1);

            GvGChouryakuButton script = slot.GetComponent<GvGChouryakuButton>();
            script.GvGBouryaku = bouryaku;
            // Sets the To type on every pass, so a reused button always carries it.
            script.Type = GvGChouryakuButton.TYPE.To;
        }
    }

    /// <summary>
    /// Matches by ObjectId; the list comes from RemoveNoExistButtonForChouryaku, which keeps only
    /// objects that have an entry.
    /// </summary>
    GameObject getExistButtonWithSameInfo(List<GameObject> list, GvGBouryaku gvgBouryaku)
    {
        foreach (var obj in list)
        {
            GvGBouryaku exist = getInfoFromChouryakuButtonObject(obj);
            if (exist.ObjectId == gvgBouryaku.ObjectId)
            {
                return obj;
            }
        }

        return null;
    }

    /// <summary>
    /// Chouryaku buttons are checked first and tsuihou buttons second, so one prune and match
    /// helper serves both kinds.
    /// </summary>
    GvGBouryaku getInfoFromChouryakuButtonObject(GameObject obj)
    {
        if (obj)
        {
            GvGChouryakuButton script = obj.GetComponent<GvGChouryakuButton>();
            if (script)
            {
                return script.GvGBouryaku;
            }
            GvGTsuihouButton tsuihouButton = obj.GetComponent<GvGTsuihouButton>();
            if (tsuihouButton)
            {
                return tsuihouButton.GvGBouryaku;
            }
        }
        return null;
    }

    // 対象ボタンの存在チェック、なければボタンを削除する
    List<GameObject> RemoveNoExistButtonForChouryaku(string name, List<GvGBouryaku> list)
    {
        // Serves chouryaku_from, chouryaku_to and tsuihou; an empty list removes every button of
        // the name.
        var listSlot = new List<GameObject>();
        if (content == null)
        {
            return listSlot;
        }

        bool isInKassen = IsKassenTime();
        foreach (Transform t in content.transform)
        {
            if (t != null)
            {
                if (name == null || name == t.name)
                {
                    bool isExist = false;
                    GvGBouryaku checkTarget = getInfoFromChouryakuButtonObject(t.gameObject);
                    if (checkTarget != null)
                    {
                        foreach (GvGBouryaku gvgBouryaku in list)
                        {
                            if (gvgBouryaku.ObjectId == checkTarget.ObjectId)
                            {
                                isExist = true;
                                break;
                            }
                        }
                    }

                    // During kassen time chouryaku_from and tsuihou buttons are removed even when
                    // still listed; chouryaku_to buttons stay if listed.
                    if (!isExist || (isInKassen && (name == NAME_CHOURYAKU_FROM || name == NAME_TSUIHOU)))
                    {
                        UnityEngine.Object.Destroy(t.gameObject);
                    }
                    else
                    {
                        listSlot.Add(t.gameObject);
                    }
                }
            }
        }

        return listSlot;
    }

    /// <summary>
    /// Expects the slot to have an Image, a child Image with a Kuni Text and a child Join Text;
    /// every slot prefab here is filled through it.
    /// </summary>
    void updateButtonTitle(GameObject slot, int daimyoId, string title, string caption)
    {
        Image icon = slot.GetComponent<Image>();
        // The icon sprite comes from the daimyo id.
        icon.sprite = AppUtil.getDaimyoIcon(daimyoId);

        GameObject imageObj = slot.transform.Find("Image").gameObject;
        GameObject kuniObj = imageObj.transform.Find("Kuni").gameObject;
        kuniObj.GetComponent<Text>().text = title;

        GameObject joinObj = slot.transform.Find("Join").gameObject;
        joinObj.GetComponent<Text>().text = caption;
    }

    /// <summary>
    /// Ends the tsuihou chain, and every exit sets isPauseTsuihou to false so the next callback can
    /// send a request.
    /// </summary>
    void updateSlotTsuihouButton(List<GvGBouryaku> list, List<GvGPlayer> listPlayer)
    {
        string  name = NAME_TSUIHOU;
        // Removes tsuihou buttons the player no longer needs to vote on, because the list was
        // already filtered by vote.
        List<GameObject> listSlot = RemoveNoExistButtonForChouryaku(name, list);

        // Kassen may have started while the request ran; the prune above has already removed all
        // tsuihou buttons.
        if (IsKassenTime())
        {
            // 開戦中は行わない
            isPauseTsuihou = false;
            return;
        }

        foreach (var bouryaku in list)
        {
            // Entries whose target player was not found are skipped.
            GvGPlayer player = GvGDataStore.getGvGPlayerFromList(bouryaku.TargetUserId, listPlayer);
            if (player == null)
            {
                Debug.Log("updateSlotChouryakuFromButton: target user is not exist");
                continue;
            }

            // 追加
            GameObject exist = getExistButtonWithSameInfo(listSlot, bouryaku);
            GameObject slot;
            if (exist == null)
            {
                slot = Instantiate(Resources.Load(PATH_SLOT_TSUIHOU)) as GameObject;
                Debug.Log("updateSlotTsuihouButton: create button");
            }
            else
            {
                Debug.Log("updateSlotTsuihouButton: update button info");
                slot = exist;
            }
            slot.name = name;

            int daimyoId = bouryaku.ToGvGDaimyoId;
            string title = Message.GetMessage(347);
            // Message 347 is the title, and message 348 is formatted with the target player's
            // name.
            string msg = string.Format(Message.GetMessage(348), player.UserName);
            updateButtonTitle(slot, daimyoId, title, msg);

            if (content == null)
            {
                isPauseTsuihou = false;
                return;
            }
            slot.transform.SetParent(content.transform);
            slot.transform.localScale = new Vector2(1, 1);

            GvGTsuihouButton script = slot.GetComponent<GvGTsuihouButton>();
            script.GvGBouryaku = bouryaku;
        }
        // Reached after all entries are shown; the early returns clear the flag themselves.
        isPauseTsuihou = false;
    }

    //-------------
    // 同盟
    IEnumerator getFilteredVoteListForGaikou(List<GvGGaikou> listGaikou, GvGVote.VoteType VoteType)
    {
        // Same filter as getFilteredVoteList but for gaikou entries: entries with a failed query
        // or an existing vote by this player are dropped, and the result goes to
        // updateSlotDoumeiButton.
        int countCheck = 0;
        string userId = gvgDataStore.MyGvGPlayer.UserId;
        List<GvGGaikou> listFiltered = new List<GvGGaikou>();
        foreach (GvGGaikou gvgGaikou in listGaikou)
        {
            GvGDataStore.getGvGVoteWithTargetObjId(VoteType, gvgGaikou.ObjectId, (e, listVote) =>
            {
                if (e != null)
                {
                    Debug.LogError("getFilteredVoteList: " + e.ErrorMessage);
                }
                else
                {
                    GvGVote vote = GvGVote.getPlayerVote(listVote, userId);
                    if (vote == null)
                    {
                        Debug.Log("getFilteredVoteListForGaikou: add = " + gvgGaikou.ObjectId);
                        listFiltered.Add(gvgGaikou);
                    }
                    else
                    {
                        Debug.Log("getFilteredVoteListForGaikou: filtered " + gvgGaikou.ObjectId);
                    }
                }
                countCheck++;
            });
        }
        // Waits until every query has answered, failed ones included.
        yield return new WaitUntil(() => countCheck == listGaikou.Count);
        updateSlotDoumeiButton(listFiltered);
    }

    public void updateDoumeiCallback()
    {
        StartCoroutine(updateDoumei());
    }

    IEnumerator updateDoumei()
    {
        // Runs one request per callback; it waits while isPauseDoumei is set, which includes a
        // doumeihaki request in flight.
        yield return new WaitUntil(() => gvgDataStore.MyGvGPlayer != null);

        while (this.gameObject)
        {
            if (isPauseDoumei || IsKassenTime())
            {
                yield return new WaitForSeconds(1);
                continue;
            }
            // Set before the request; cleared on error or at the end of updateSlotDoumeiButton.
            isPauseDoumei = true;

            // Doumei entries addressed to the player's daimyo.
            GvGDataStore.getInstance().getGaikouListWithToDaimyoId(GvGGaikou.Type.Doumei, gvgDataStore.MyGvGPlayer.GvGDaimyoId, (error, list) =>
            {
                if (error != null)
                {
                    Debug.Log(error.ErrorMessage);
                    isPauseDoumei = false;
                }
                else if (list.Count > 0)
                {
                    // A non-empty list is filtered by vote before it is shown.
                    StartCoroutine(getFilteredVoteListForGaikou(list, GvGVote.VoteType.Doumei));
                }
                else
                {
                    // An empty list prunes all doumei buttons and clears the flag.
                    updateSlotDoumeiButton(list);
                }
            });
            break;
        }
    }

    /// <summary>
    /// Doumei buttons are checked first and doumeihaki buttons second, so the gaikou prune and
    /// match helpers work for both.
    /// </summary>
    GvGGaikou getInfoFromDoumeiButtonObject(GameObject obj)
    {
        if (obj)
        {
            GvGDoumeiButton script = obj.GetComponent<GvGDoumeiButton>();
            if (script)
            {
                return script.GvGGaikou;
            }
            GvGDoumeihakiButton doumeihakiButton = obj.GetComponent<GvGDoumeihakiButton>();
            if (doumeihakiButton)
            {
                return doumeihakiButton.GvGGaikou;
            }
        }
        return null;
    }

    // 対象ボタンの存在チェック、なければボタンを削除する
    List<GameObject> RemoveNoExistButtonForGaikou(string name, List<GvGGaikou> list)
    {
        var listSlot = new List<GameObject>();
        if (content == null)
        {
            return listSlot;
        }

        // Read once; during kassen time doumei buttons are removed even when listed, and
        // doumeihaki buttons are kept if listed.
        bool isInKassen = IsKassenTime();
        foreach (Transform t in content.transform)
        {
            if (t != null)
            {
                if (name == null || name == t.name)
                {
                    bool isExist = false;
                    GvGGaikou checkTarget = getInfoFromDoumeiButtonObject(t.gameObject);
                    if (checkTarget != null)
                    {
                        foreach (GvGGaikou gvgGaikou in list)
                        {
                            if (gvgGaikou.ObjectId == checkTarget.ObjectId)
                            {
                                isExist = true;
                                break;
                            }
                        }
                    }

                    if (!isExist || (isInKassen && name == NAME_DOUMEI))
                    {
                        UnityEngine.Object.Destroy(t.gameObject);
                    }
                    else
                    {
                        // Only matched buttons are returned, so the reuse lookup always finds a
                        // gaikou on them.
                        listSlot.Add(t.gameObject);
                    }
                }
            }
        }

        return listSlot;
    }

    /// <summary>
    /// Matches by ObjectId among the buttons that survived the prune.
    /// </summary>
    GameObject getExistButtonWithSameInfoForGaikou(List<GameObject> list, GvGGaikou gvgGaikou)
    {
        foreach (var obj in list)
        {
            GvGGaikou exist = getInfoFromDoumeiButtonObject(obj);
            if (exist.ObjectId == gvgGaikou.ObjectId)
            {
                return obj;
            }
        }

        return null;
    }

    void updateSlotDoumeiButton(List<GvGGaikou> list)
    {
        string name = NAME_DOUMEI;
        // Removes doumei buttons whose proposal is gone or already voted on.
        List<GameObject> listSlot = RemoveNoExistButtonForGaikou(name, list);

        // Clears the flag before returning, so the next refresh is not blocked.
        if (IsKassenTime())
        {
            // 開戦中は行わない
            isPauseDoumei = false;
            return;
        }

        foreach (var gvgGaikou in list)
        {
            // 追加
            GameObject exist = getExistButtonWithSameInfoForGaikou(listSlot, gvgGaikou);
            GameObject slot;
            if (exist == null)
            {
                slot = Instantiate(Resources.Load(PATH_SLOT_DOUMEI)) as GameObject;
                Debug.Log("updateSlotDoumeiButton: create button");
            }
            else
            {
                Debug.Log("updateSlotDoumeiButton: update button info");
                slot = exist;
            }
            slot.name = name;

            // The icon and message 355 use the daimyo that sent the proposal; message 354 is the
            // title.
            int daimyoId = gvgGaikou.FromGvGDaimyoId;
            string kuniName = Message.GetMessage(354);
            string msg = string.Format(Message.GetMessage(355), Daimyo.getClanName(daimyoId));
            updateButtonTitle(slot, daimyoId, kuniName, msg);

            if (content == null)
            {
                isPauseDoumei = false;
                return;
            }
            slot.transform.SetParent(content.transform);
            slot.transform.localScale = new Vector2(1, 1);

            GvGDoumeiButton script = slot.GetComponent<GvGDoumeiButton>();
            script.GvGGaikou = gvgGaikou;
        }
        // Releases the doumei pause shared with doumeihaki.
        isPauseDoumei = false;
    }

    /// <summary>
    /// Removes the first button of the given name whose gaikou has the same ObjectId; only
    /// NAME_DOUMEI and NAME_DOUMEIHAKI are handled.
    /// </summary>
    public void RemoveGaikouButton(string name, GvGGaikou gvgGaikou)
    {
        if (content == null || this.gameObject == null)
        {
            return;
        }

        foreach (Transform t in content.transform)
        {
            if (t != null)
            {
                if (name == null || name == t.name)
                {
                    // Each name checks only its own component type, so a name that does not match
                    // the button's type removes nothing.
                    if (name == NAME_DOUMEI)
                    {
                        GvGDoumeiButton checkTarget = t.gameObject.GetComponent<GvGDoumeiButton>();
                        if (checkTarget && checkTarget.GvGGaikou.ObjectId == gvgGaikou.ObjectId)
                        {
                            UnityEngine.Object.Destroy(t.gameObject);
                            Debug.Log("remove doumei button");
                            break;
                        }
                    }
                    else if (name == NAME_DOUMEIHAKI)
                    {
                        GvGDoumeihakiButton checkTarget = t.gameObject.GetComponent<GvGDoumeihakiButton>();
                        if (checkTarget && checkTarget.GvGGaikou.ObjectId == gvgGaikou.ObjectId)
                        {
                            UnityEngine.Object.Destroy(t.gameObject);
                            Debug.Log("remove doumei haki button");
                            break;
                        }
                    }
                }
            }
        }
    }

    void showKassenMessage(int kuniId, int daimyoId)
    {
        // Nothing is shown while GvGAttackButton reports a move to kassen.
        if (GvGAttackButton.IsMovingToKassen)
        {
            Debug.LogError("showKassenMessage was skipped.");
            return;
        }

        // Message 448 is used when the kuni's owner is the player's own daimyo, otherwise 449;
        // both are formatted with the kuni name.
        int msgId = gvgDataStore.MyGvGPlayer.GvGDaimyoId == daimyoId ? 448 : 449;
        string msg = string.Format(Message.GetMessage(msgId), kuniInfo.getKuniName(kuniId, AppUtil.getLangId()));
        Message.MakeMessage(msg);
    }

    // 同盟破棄
    public void updateDoumeihakiCallback()
    {
        // Doumeihaki refreshes share isPauseDoumei with doumei, so the two never have requests in
        // flight together.
        StartCoroutine(updateDoumeihaki());
    }

    IEnumerator updateDoumeihaki()
    {
        yield return new WaitUntil(() => gvgDataStore.MyGvGPlayer != null);

        while (this.gameObject)
        {
            // Waits once a second while paused or in kassen time, then sends one request.
            if (isPauseDoumei || IsKassenTime())
            {
                yield return new WaitForSeconds(1);
                continue;
            }
            isPauseDoumei = true;

            // Doumeihaki entries sent from the player's daimyo.
            GvGDataStore.getInstance().getGaikouListWithFromDaimyoId(GvGGaikou.Type.Doumeihaki, gvgDataStore.MyGvGPlayer.GvGDaimyoId, (error, list) =>
            {
                if (error != null)
                {
                    Debug.Log(error.ErrorMessage);
                    isPauseDoumei = false;
                }
                else if (list.Count > 0)
                {
                    // A non-empty list is filtered by vote first.
                    StartCoroutine(getFilteredVoteListForDoumeihaki(list, GvGVote.VoteType.Doumeihaki));
                }
                else
                {
                    updateSlotDoumeihakiButton(list);
                }
            });
            break;
        }
    }

    void updateSlotDoumeihakiButton(List<GvGGaikou> list)
    {
        string name = NAME_DOUMEIHAKI;
        // Prunes doumeihaki buttons whose entry is gone; they are not removed for kassen time.
        List<GameObject> listSlot = RemoveNoExistButtonForGaikou(name, list);

        // No buttons are added during kassen time, but the flag is cleared.
        if (IsKassenTime())
        {
            // 開戦中は行わない
            isPauseDoumei = false;
            return;
        }

        foreach (var gvgGaikou in list)
        {
            // 追加
            GameObject exist = getExistButtonWithSameInfoForGaikou(listSlot, gvgGaikou);
            GameObject slot;
            if (exist == null)
            {
                slot = Instantiate(Resources.Load(PATH_SLOT_DOUMEIHAKI)) as GameObject;
                Debug.Log("updateSlotDoumeiButton: create button");
            }
            else
            {
                Debug.Log("updateSlotDoumeiButton: update button info");
                slot = exist;
            }
            slot.name = name;

            // The icon and message 459 use the receiving daimyo; message 458 is the title.
            int daimyoId = gvgGaikou.ToGvGDaimyoId;
            string kuniName = Message.GetMessage(458);
            string msg = string.Format(Message.GetMessage(459), Daimyo.getClanName(daimyoId));
            updateButtonTitle(slot, daimyoId, kuniName, msg);

            if (content == null)
            {
                isPauseDoumei = false;
                return;
            }
            slot.transform.SetParent(content.transform);
            slot.transform.localScale = new Vector2(1, 1);

            GvGDoumeihakiButton script = slot.GetComponent<GvGDoumeihakiButton>();
            script.GvGGaikou = gvgGaikou;
        }
        // Releases the doumei pause.
        isPauseDoumei = false;
    }

    /// <summary>
    /// Same as getFilteredVoteListForGaikou but finishes in updateSlotDoumeihakiButton.
    /// </summary>
    IEnumerator getFilteredVoteListForDoumeihaki(List<GvGGaikou> listGaikou, GvGVote.VoteType VoteType)
    {
        int countCheck = 0;
        string userId = gvgDataStore.MyGvGPlayer.UserId;
        List<GvGGaikou> listFiltered = new List<GvGGaikou>();
        foreach (GvGGaikou gvgGaikou in listGaikou)
        {
            GvGDataStore.getGvGVoteWithTargetObjId(VoteType, gvgGaikou.ObjectId, (e, listVote) =>
            {
                if (e != null)
                {
                    Debug.LogError("getFilteredVoteList: " + e.ErrorMessage);
                }
                else
                {
                    GvGVote vote = GvGVote.getPlayerVote(listVote, userId);
                    if (vote == null)
                    {
                        Debug.Log("getFilteredVoteListForGaikou: add = " + gvgGaikou.ObjectId);
                        listFiltered.Add(gvgGaikou);
                    }
                    else
                    {
                        Debug.Log("getFilteredVoteListForGaikou: filtered " + gvgGaikou.ObjectId);
                    }
                }
                countCheck++;
            });
        }
        // Waits until every query has answered before building buttons.
        yield return new WaitUntil(() => countCheck == listGaikou.Count);
        updateSlotDoumeihakiButton(listFiltered);
    }

    /// <summary>
    /// Reads the Photon room list, takes the kuni id from each kassen room name, and keeps the ids
    /// whose debug or release kind matches GvGDataStore.IsUseDebugTable. Any exception, such as a
    /// room name shorter than the release prefix in Substring, is logged and ends the pass without
    /// a kassen update.
    /// </summary>
    void OnReceivedRoomListUpdate()
    {
        try
        {
            string listString = string.Empty;
            RoomInfo[] roomList = PhotonNetwork.GetRoomList();
            // The prefixes are worked out once: the room name for kuni 0 with its last character
            // removed. This assumes the kuni id is appended at the end and kuni 0 gives one digit.
            if (prefixRoomRelease == null)
            {
                prefixRoomRelease = GvGGameScene.getKassenRoomName(false, 0);
                prefixRoomRelease = prefixRoomRelease.Substring(0, prefixRoomRelease.Length - 1);   // remove kuniId
                prefixRoomDebug = GvGGameScene.getKassenRoomName(true, 0);
                prefixRoomDebug = prefixRoomDebug.Substring(0, prefixRoomDebug.Length - 1);         // remove kuniId
            }
            string name;
            bool usingDebug;
            List<int> listId = new List<int>();
            foreach (RoomInfo info in roomList)
            {
                // prefix + kuniId
                int kuniId = -1;
                // A name starting with the debug prefix is a debug room; any other name is cut at
                // the release prefix length without checking that it starts with that prefix.
                if (info.Name.IndexOf(prefixRoomDebug) == 0)
                {
                    // 開戦デバッグ用
                    name = info.Name.Substring(prefixRoomDebug.Length);
                    usingDebug = true;
                }
                else
                {
                    // A name that is not a release room leaves a rest that usually fails to parse,
                    // so it is logged as is.
                    name = info.Name.Substring(prefixRoomRelease.Length);
                    usingDebug = false;
                }
                // A name that does not end in a kuni id keeps -1, and only its name is logged.
                if (!int.TryParse(name, out kuniId)) kuniId = -1;
                if (kuniId != -1)
                {
                    // Builds the log text, with D before debug rooms; example: debug room for kuni
                    // 12 adds " D<kuni name>(12)".
                    listString += string.Format(" {2}{0}({1})", kuniInfo.getKuniName(kuniId), kuniId, usingDebug ? "D" : string.Empty);
                    // GvGDataStoreのデバッグフラグと一致するときのみ更新する(リリース/テストで動作変えるため)
                    if (GvGDataStore.getInstance().IsUseDebugTable == usingDebug)
                    {
                        listId.Add(kuniId);
                    }
                }
                else
                {
                    // Rooms that do not parse to a kuni id are logged by their full name.
                    listString += " " + info.Name;
                }
            }
            // Logs the room count and every room in one line.
            Debug.Log("OnReceivedRoomListUpdate: " + roomList.Length + listString);

            // Always true when called from waitInitialize, which only calls this in Photon mode.
            if (isUsePhotonForKassenCheck)
            {
                // 開戦情報の更新
                StartCoroutine(updateKassenCheckByPhoton(listId));
            }
        }
        catch (Exception e)
        {
            // Only the stack trace is logged, not the exception message.
            Debug.LogError("OnReceivedRoomListUpdate: " + e.StackTrace);
        }
    }

    /// <summary>
    /// Repeats waitInitialize's readiness waits, since IsKassenTime and the kassen check need the
    /// player, kuni data and timer.
    /// </summary>
    IEnumerator updateKassenCheckByPhoton(List<int> listKuniId)
    {
        yield return new WaitUntil(() => gvgDataStore.MyGvGPlayer != null && gvgDataStore.IsInitGvGKuni);
        yield return new WaitUntil(() => gvgMainTimer != null && gvgMainTimer.IsInitialized);

        // Outside kassen time nothing happens; the kassen-time loop removes the buttons.
        if (IsKassenTime())
        {
            // The kuni ids from matching rooms decide which kuni have battles; the results are
            // shown the same way as in updateKassenCheck.
            gvgDataStore.checkKassenStatusForPhoton(listKuniId, (error, dicDefence, dicAttack, dicDefenceDoumei, dicAttackDoumei) =>
            {
                if (error != null)
                {
                    Debug.LogError(error.ErrorMessage);
                }
                else
                {
                    updateSlotKassenButton(dicDefence, dicAttack);
                    updateSlotKassenButton(dicDefenceDoumei, dicAttackDoumei, true);
                }
            });
        }
    }
}
