/*
 * Runs MegatronTest components one at a time on an MEC coroutine. For each test it requests a
 * fresh scene sequence, waits for the test, records a diagnostic, and loads the holding scene
 * again. Only after the last test does it fill Failures and the totals. The other public methods
 * are helpers that tests reach through Megatron.Instance, covering talents, dummies, hitboxes,
 * time scale, kill messages and float comparison. DontDestroyOnLoad keeps the runner and its
 * results alive across those scene loads.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using AlmeTro.ActionPipelineActions;
using Lean.Pool;
using TalvoNo;
using MEC;
using Dravirel.Helpers;
using JALMEFEN.Math;
using MoreMountains.Feedbacks;
using JALMEFEN;
using AlmeTro.RPG;
using JALMEFEN.HitboxSystem;
using AlmeTro.Talents;
using GartaRel;
using JALMEFEN.ActionPipelineSystem;
using AlmeTro;
using GartaRel.UI.Controllers;
using UnityEngine.SceneManagement;

namespace PXTestingSuit {
public class Megatron : MonoBehaviour {

    [Header("=== Specific ===")] public GameObject Specific;

    public static Megatron Instance;
    [Header ("=== Specific ===")]
    public GameObject CurrentTestGameObject;
    public GameObject Dummy;
    public GameObject MockHitbox;

    private MegatronTest[] megatronTests;

    public List<MegatronDiagnostic> Diagnostics = new List<MegatronDiagnostic>();

    public int TotalSuccessCount;
    public int TotalFailCount;

    public List<MegatronDiagnostic> Failures = new List<MegatronDiagnostic>();

    // Start is called before the first frame update
    void Start() {
        Instance = this;
        DontDestroyOnLoad(this.gameObject);

        // Specific narrows the run: a test on Specific itself runs alone, otherwise the tests
        // under Specific run; with no Specific, the tests under this object run.
        if (Specific != null) {
            if (Specific.GetComponent<MegatronTest>() != null) {
                megatronTests = new MegatronTest[] {
                    Specific.GetComponent<MegatronTest>()
                };
            } else {
                megatronTests = Specific.GetComponentsInChildren<MegatronTest>();
            }
        } else {
            megatronTests = GetComponentsInChildren<MegatronTest>();
        }

        Timing.RunCoroutine(RunTestSuit());
    }

    public IEnumerator<float> RunTestSuit() {
        foreach (MegatronTest tron in megatronTests) {
            this.CurrentTestGameObject = tron.gameObject;
            CreateEnv(tron);
            // LoadScene finishes on the next frame, so this wait lets CreateEnv's loads take
            // effect before the spawner is turned off and the test begins.
            yield return 0;
            ScarletSpawner.Instance.gameObject.SetActive(false);
            var c = Timing.RunCoroutine(tron.ExecuteTest());

            // The next test does not start until this one's ExecuteTest coroutine has finished.
            yield return Timing.WaitUntilDone(c);

            CreateDiagnostic(tron);
            DestroyEnv();
        }

        // These fields stay at their earlier values until every test has run; Failures holds
        // diagnostics with at least one failed result.
        Failures = Diagnostics.Where(d => d.FailCount > 0).ToList();
        TotalSuccessCount = Diagnostics.Sum(diag => diag.SuccessCount);
        TotalFailCount = Diagnostics.Sum(diag => diag.FailCount);
    }

    private void CreateEnv(MegatronTest test) {
        // Resetting the time scale first keeps an XLR8 call from the previous test from carrying
        // over, and CurrentHero is set before the hero scene load is requested.
        SetDefaultTimeScale();
        SceneManager.LoadScene("MegatronLoad");
        SceneManager.LoadScene("Main Menu");
        CharSelectionUIController.CurrentHero = test.CurrentHero;
        SceneManager.LoadScene("Heroes");
    }

    public Talent AddTalentOnTarget(GameObject talent, GameObject target, GameObject owner = null) {
        Talent talentComp = talent.GetComponent<Talent>();
        talentComp.talentLevel = 0;
        string id = talentComp.id;
        TalentProxy proxy = target.GetComponent<TalentProxy>();
        proxy.AddTalent(talent, owner != null ? owner : target);
        // Looks the talent up by id after adding, so if the target already held a talent with that
        // id, the earlier one may be returned; null means none matched.
        return proxy.talents.FirstOrDefault(p => p.id == id);
    }

    public void DisableLeveling() {
        ScarletLevel.Instance.blockLevelUp = true;
    }

    public void EnableLeveling() {
        ScarletLevel.Instance.blockLevelUp = false;
    }

    public void RemoveAllTalentsFromPlayer() {
        TOSTalentProxy proxy = AlmeTro.RPG.Hero.Instance.TalentProxy;
        List<Talent> tempList = new List<Talent>();
        // Disposing from a copy keeps the loop apart from any change Dispose makes to
        // proxy.talents; each failure is logged and the rest still run.
        proxy.talents.ForEach(t => tempList.Add(t));
        tempList.ForEach(t => {
            try {
                t.Dispose();
            } catch (Exception e) {
                Debug.LogError(e);
            }
        });
        tempList.Clear();
        proxy.talents.Clear();
    }

    public void DisableHealthRegen() {
        // Both bounds at 0 make any clamp to this range yield 0, whatever the base and modifiers.
        AlmeTro.RPG.Hero.Instance.Stats.GetFloatStat("HPRegen").minValue = 0f;
        AlmeTro.RPG.Hero.Instance.Stats.GetFloatStat("HPRegen").maxValue = 0f;
    }

    public GameObject CreateDummy() {
        float minRadius = 8f;
        float maxRadius = 12f;
        float randomPhi = UnityEngine.Random.Range(0f, 2 * Mathf.PI);
        float randomTheta = UnityEngine.Random.Range(0f, 2 * Mathf.PI);
        // The distance from the hero is 12 + 8·cos(phi), which ranges from 4 (phi = π) to 20 (phi
        // = 0) in a random direction theta with z = 0; because cos bunches near ±1, dummies tend
        // to land near 4 or 20.
        Vector3 position = new Vector3(
            AlmeTro.RPG.Hero.Instance.transform.position.x +
            (maxRadius + (minRadius * Mathf.Cos(randomPhi))) * Mathf.Cos(randomTheta), 
            AlmeTro.RPG.Hero.Instance.transform.position.y + 
            (maxRadius + (minRadius * Mathf.Cos(randomPhi))) * Mathf.Sin(randomTheta), 
            0
        );
        return Instantiate(Dummy, position, Quaternion.identity);
    }

    public Hitbox GetDummyHitbox(GameObject dummy) {
        return dummy.GetComponent<Hitbox>();
    }

    public TOSTalentProxy GetDummyProxy(GameObject dummy) {
        return dummy.GetComponent<TOSTalentProxy>();
    }

    public bool DummyHasTalent(GameObject dummy, string id) {
        TOSTalentProxy proxy = GetDummyProxy(dummy);
        // Null entries in the talent list are skipped.
        return proxy.talents.Where(t => t != null && t.id == id).Count() > 0;
    }

    public Hurtbox GetDummyHurtbox(GameObject dummy) {
        return dummy.GetComponent<Hurtbox>();
    }

    public Health GetDummyHealth(GameObject dummy) {
        return dummy.GetComponent<Health>();
    }

    public Enemy GetDummyEnemyData(GameObject dummy) {
        return dummy.GetComponent<Enemy>();
    }

    public Hitbox GetHitboxFromThisOwner(GameObject owner, string alias = "") {
        Hitbox hitbox = Instantiate(MockHitbox, owner.transform).GetComponent<Hitbox>();
        if (!String.IsNullOrEmpty(alias)) {
            hitbox.alias = alias;
        }
        // The owner must carry a TOSTalentProxy, which registers the new child hitbox; an empty
        // alias keeps the prefab's.
        owner.GetComponent<TOSTalentProxy>().RegisterHitbox(hitbox);
        return hitbox;
    }

    public void XLR8(float ratio = 3f) {
        // Sets the global time scale, 3x by default, until CreateEnv or DestroyEnv puts it back to
        // 1.
        Time.timeScale = ratio;
        
    }

    public void SetDefaultTimeScale() {
        Time.timeScale = 1f;
    }
    
    public void EmulateKillAction(GameObject owner, GameObject target, Hitbox hitbox = null) {
        TOSTalentProxy oProxy = owner.GetComponent<TOSTalentProxy>();
        TOSTalentProxy tProxy = target.GetComponent<TOSTalentProxy>();
        Health tHealth = target.GetComponent<Health>();
        ActionPipeline.Instance.DeclareMessage(new DeathAction(
            tHealth,
            "0",
            oProxy.GetComponent<Health>().emitter,
            tHealth.receiver,
            hitbox
        ));
    }

    public bool CompareFloat(float a, float b, float margin = 0.1f) {
        // The margin is inclusive, e.g. 10 and 10.05 match with the default 0.1.
        return (Math.Abs(a - b) <= margin);
    }

    private void DestroyEnv() {
        SetDefaultTimeScale();
        SceneManager.LoadScene("MegatronLoad");
    }

    public void CreateDiagnostic(MegatronTest tron) {
        int success = tron.Results.Count(c => c.success);
        int fail = tron.Results.Count(d => !d.success);
        // The diagnostic keeps a reference to the test's own Results list rather than a copy.
        MegatronDiagnostic diag = new MegatronDiagnostic(tron.gameObject.name, success, fail, tron.Results);
        Diagnostics.Add(diag);
    }
}


[Serializable]
public class MegatronDiagnostic {
    public string Name;
    public int SuccessCount;
    public int FailCount;
    public List<MegatronTestResult> Results;
    public MegatronDiagnostic(string name,  int successCount, int failCount, List<MegatronTestResult> results) {
        this.Name = name;
        this.SuccessCount = successCount;
        this.FailCount = failCount;
        this.Results = results;
    }
}
}
