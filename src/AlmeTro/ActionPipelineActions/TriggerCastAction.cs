/*
 * Holds a loose bag of typed values for talent events that bypass the action pipeline. The
 * constructor stores the keys, the caster and the target. Code then fills whichever private slots
 * it needs through the Set methods, and listeners read them back through the matching Get methods.
 * The lifecycle methods are empty, and Emitter and Receiver stay null unless set afterwards.
 * TOSTalentProxy's SimpleCall methods hand the object straight to listeners as the payload action.
 */
using System;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using GartaRel;
using AlmeTro.RPG;
using UnityEngine;
using TalvoNo;

namespace AlmeTro.ActionPipelineActions
{
    public class PipelinelessRawDataAction : IAction
    {

        public GameObject caster;
        public GameObject target;

        /// <summary>
        /// There is one private slot per value kind, eight in all. Each is written only by its Set
        /// method and read only by its Get method. An unset slot keeps its default: null for
        /// references, 0 for the two floats.
        /// </summary>
        private JALMEFEN.Stats.FloatStat _floatStat;
        private float _number;
        private float _number2;
        private string _text;
        private string _actionType;
        private GameObject _gameObject;
        private MonoBehaviour _monoBehaviour;
        private UnityEngine.Object _object;

        public string PK { get; set; }
        public int SK { get; set; }
        public bool Completed { get; set; }
        public bool Cancelled { get; set; }
        public bool Allocated { get; set; }
        public bool InUse { get; set; }
        public float AllocatedAt { get; set; }
        public IActionPipelineHandler Emitter { get; set; }
        public IActionPipelineHandler Receiver { get; set; }

        /// <summary>
        /// SK is given explicitly here, unlike the other actions, which leave it at zero.
        /// </summary>
        public PipelinelessRawDataAction(string pK, int sK, GameObject caster, GameObject target)
        {
            this.caster = caster;
            this.target = target;
            this.PK = pK;
            this.SK = sK;
        }
        
        /// <summary>
        /// Empty because this action is never executed. Its data is consumed by whoever receives it
        /// in a payload.
        /// </summary>
        public void Act()
        {
        }

        public void HandleCancelation()
        {
        }

        public void HandlePipelineCompletion()
        {
        }

        /// <summary>
        /// The type is a free string that nothing here checks. The code that sets it and the
        /// listeners that read it must use the same values.
        /// </summary>
        public void SetActionType(string type)
        {
            _actionType = type;
        }

        public string GetActionType()
        {
            return _actionType;
        }

        public JALMEFEN.Stats.FloatStat GetFloatStat()
        {
            return _floatStat;
        }

        public void SetFloatStat(JALMEFEN.Stats.FloatStat value)
        {
            this._floatStat = value;
        }

        public float GetNumber()
        {
            return _number;
        }

        public void SetNumber(float value)
        {
            this._number = value;
        }

        public float GetNumber2()
        {
            return _number2;
        }

        /// <summary>
        /// A second float slot, independent of the first, for events that need two numbers.
        /// </summary>
        public void SetNumber2(float value2)
        {
            this._number2 = value2;
        }

        public string GetText()
        {
            return _text;
        }

        public void SetText(string value)
        {
            this._text = value;
        }

        public GameObject GetGameObject()
        {
            return _gameObject;
        }

        public void SetGameObject(GameObject value)
        {
            this._gameObject = value;
        }

        public MonoBehaviour GetMonoBehaviour()
        {
            return _monoBehaviour;
        }

        public void SetMonoBehaviour(MonoBehaviour value)
        {
            this._monoBehaviour = value;
        }

        public UnityEngine.Object GetObject()
        {
            return _object;
        }

        public void SetObject(UnityEngine.Object value)
        {
            this._object = value;
        }

    }
}
