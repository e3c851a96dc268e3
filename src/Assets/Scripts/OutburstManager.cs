/*
 * Two seconds after Start, spawns the outburst skill prefab under this object, gives it the id
 * outburst and makes the controller singleton its owner. CastTargetSkill then launches it at a
 * given position and does nothing before that spawn.
 */
using JALMEFEN.Skills;
using UnityEngine;

public class OutburstManager : MonoBehaviour
{
    public static OutburstManager Instance;
    public GameObject outburstSkill;
    public Skill skill;

    private void Awake() => Instance = this;

    private void Start() => Invoke(nameof(StartSkill), 2f);

    public void CastTargetSkill(Vector3 position)
    {
        if (skill == null) return;
        skill.Launch(position, 0f, null, position);
    }

    private void StartSkill()
    {
        var newSkill = Instantiate(outburstSkill, transform).GetComponent<Skill>();
        newSkill.id = "outburst";
        newSkill.owner = GartaRel.ScarletController.Instance.gameObject;
        skill = newSkill;
    }

    private void Update() { }
}
