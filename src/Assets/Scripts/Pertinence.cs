/*
 * Creates one skill instance under the SkillHolder-tagged object on Awake. Each enable sets that
 * skill's damage from the talent's scaling at its current level. After delaySpawn seconds, if the
 * hero still has the talent, it launches the skill from this transform and broadcasts the
 * configured echo message.
 */
using System.Collections;
using System.Collections.Generic;
using com.ootii.Messages;
using JALMEFEN.Skills;
using TalvoNo;
using AlmeTro.RPG;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Pertinence : MonoBehaviour
{
    public GameObject skillPrefab;
    private GameObject _skillInstance;
    private Skill _skill;
    [SerializeField] private string talentId;
    [SerializeField] private string echoDispatch;
    [SerializeField] private float delaySpawn = 0.67f;

    private void Awake()
    {
        _skillInstance = Instantiate(skillPrefab,
            GameObject.FindWithTag("SkillHolder").transform);
        _skill = _skillInstance.GetComponent<Skill>();
    }

    private void OnEnable()
    {
        StartCoroutine(WaitTime());
        var talent = Hero.Instance.TalentProxy.talents.Find(t => t != null && t.id == talentId);
        if (talent != null) 
            _skill.damage = talent.scaling[talent.talentLevel];
    }

    private IEnumerator WaitTime()
    {
        yield return new WaitForSeconds(delaySpawn);
        if (Hero.Instance.TalentProxy.HasTalent(talentId))
        {
            _skill.owner = Hero.Instance.gameObject;
            _skill.Launch(transform.position,transform.rotation.z,transform);
            MessageDispatcher.SendMessage(gameObject, echoDispatch, gameObject,0);
        }
    }
}
