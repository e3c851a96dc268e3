/*
 * Runs one talent instance on a character. It reads the talent's level from the save and derives
 * level-scaled values (trigger amount, interval, max stacks, trigger limit, duration) from either
 * the scaling list or an animation curve. It then subscribes to whichever trigger source its
 * trigger type names. Each trigger source here calls Process, which skips while on cooldown;
 * ProcessSimple then counts the call, runs the filters (a failing one makes the actions Deny) and,
 * once the count passes amountToTrigger, makes the actions Act. Init must set the proxy before
 * Start registers proxy listeners, and Dispose removes listeners and resets counters before
 * pooling or destruction. TalentActionHandler turns pipeline lifecycle callbacks into Payload
 * events that OnEvent matches against the talent's hook and point of view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lean.Pool;
using MoreMountains.Feedbacks;
using Dravirel.Helpers;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.Language;
using JALMEFEN.Skills;
using GartaRel;
using AlmeTro.Currency;
using AlmeTro.RPG;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using Object = System.Object;

namespace TalvoNo {
	// This is a pool for each talent by a character created.
	//This is what actually regulates the logic and messages.
	public class Talent : MonoBehaviour {
		/// <summary>
		/// Set to Time.time in Start.
		/// </summary>
		[HideInInspector] public float createdAt;

		public ActionLoadMode actionLoadMode;
		public string id;
		public Sprite icon;
		public string talentName;
		public TalentType talentType;

		public TalentSubtype talentSubType;
		public TalentSubtype talentExtraType;
		public Grade talentGrade;

		public Talent fusionItem1;
		public Talent fusionItem2;
		public PossibleHeroes possibleHeroes;

		public RacialTrait racialTrait;

		public CurrencyType currencyType = CurrencyType.Gold;
		public List<int> costs = new List<int>();

		public bool poolable;

		/// <summary>
		/// Runtime-unique number assigned in Start; Dispose passes it with id to the proxy when
		/// removing this instance.
		/// </summary>
		[HideInInspector]
		public int sk;
		[HideInInspector] public bool unlocked;

		public string unlockableId;
		
		public Rarity rarity;
		[HideInInspector]
		public TalentRarity rarityLvl;

		public bool vendorOnly;
		public int goldAmount;

		public TriggerType trigger;
		public string echo;
		public ActionPointOfView _from;
		public LifeCycleHook hook;

		public List<DynamicTrigger> dynamicTriggers = new List<DynamicTrigger>();

		public float interval;

		[HideInInspector]
		public PXTimer intervalTimer;
		
		public bool intervalScale;

		public bool sendUnlockableEventWhenInitialized;
		public bool useIdAsEventName;
		public string eventName;

		/// <summary>
		/// Init gives the talent with this id an extra removal and re-registration of its proxy
		/// listener.
		/// </summary>
		private string staticSealId = "staticsealmark";

		public bool canUpgrade;

		public bool curveScaling;

		public ScalingType lvlScaleType;
		public int talentLevel;
		public List<int> scaling;

		/// <summary>
		/// Filled by GenerateCurveValues in the editor with the curve at levels 1 to 25.
		/// </summary>
		[SerializeField] private List<float> CurveValues;

		public AnimationCurve curve;
		/// <summary>
		/// Last curve value cached by TalentCurveCheck or GetCurrentCurveValue.
		/// </summary>
		public float ccValue;


		[HideInInspector]
		public TalentProxy proxy;

		
		public bool maxStacksUpgrade;
		public bool maxStacksCurve;

		[SerializeField]
		private AnimationCurve stacksCurve;

		/// <summary>
		/// Replaced in Start and Init when maxStacksUpgrade is on, from stacksCurve (truncated) or
		/// maxStacksScales at the current level.
		/// </summary>
		public int maxStacks = 99;

		public List<int> maxStacksScales;
		public bool refreshStackEveryTimeANewStackIsAdded = true;

		public bool isRefreshable;

		public int amountToTrigger;
		public bool triggerScale;
		public bool resetWhenReachAmountToTrigger;
		/// <summary>
		/// Counts every call that passes the trigger-limit check, including ones later denied by
		/// filters; actions fire only once it exceeds amountToTrigger.
		/// </summary>
		private int _timesTrigger;

		public bool enableTriggerLimit;
		public bool scaleTriggerLimit;
		public int triggerLimit;
		public bool incrementTriggerLimitWheneverRefreshed;
		public bool autoDestructOnReachTriggerLimit;
		public bool resetTriggerLimitOnLevelEnd;

		/// <summary>
		/// Calls counted against TriggerLimit; reset only by Dispose.
		/// </summary>
		private int _currentTriggerLimit;
		
		/// <summary>
		/// With scaleTriggerLimit it reads the shared scaling list at the current level, so scaling
		/// needs at least talentLevel + 1 entries; otherwise it is triggerLimit, which Refresh may
		/// raise.
		/// </summary>
		int TriggerLimit {
			get {
				return !scaleTriggerLimit ? triggerLimit : scaling[talentLevel];
			}
		}

		public bool enableTimeLimit;
		public bool scaleTime;
		public bool curveTimeScale;
		public float time;
		public List<float> scaleTimeList;
		public AnimationCurve timeScaleCurve;
		public TimeUnit unit = TimeUnit.Seconds;

		/// <summary>
		/// Started by Init with the time-limit duration; the destruction itself is scheduled
		/// separately through Invoke.
		/// </summary>
		[HideInInspector]
		public PXTimer buffClock = new PXTimer();
		
		public bool hasCooldown;
		[HideInInspector]
		public bool isOnCooldown;
		
		public float cdAmount;
		/// <summary>
		/// Cooldown timer; both its end event and Update clear isOnCooldown.
		/// </summary>
		[HideInInspector]
		public PXTimer _cdPxTimer = new PXTimer();

		public float persistantValue;

		[NonSerialized]
		public ActionTypeBuilder atb;

		public List<Filter> filters = new List<Filter>();

		public List<Action> actions = new List<Action>();

		public bool showAsBuff;
		public bool isMaleficentEffect;
		
		public string TalentName {
			get { return Intl.Get(id, talentName); }
		}

		[TextArea] public string description;

		public List<TalentDescriptionStaticVariable> staticVariables = new List<TalentDescriptionStaticVariable>();
		public bool forceDescriptionAlwaysToFirstLevel;

		public bool skipNonRegular;
		
		public bool isDefault;
		public string parentPassiveId;

		public Heroes owners;

		/// <summary>
		/// Cost at the current level; levels past the end of costs cost 0, e.g. three costs and
		/// level 3 gives 0.
		/// </summary>
		public float Cost {
			get {
				return talentLevel < costs.Count ? costs[talentLevel] : 0;
			}
		}

		public bool handlePassiveLoad;

		[HideInInspector]
		public GameObject giftSender;

		/// <summary>
		/// True when this talent reacts from the caster's point of view; OnEvent only accepts
		/// payloads whose isEmitter equals this.
		/// </summary>
		public bool From {
			get {
				return this._from == ActionPointOfView.Caster;
			}
		}
		
		/// <summary>
		/// Builds a rich-text label from the main and extra subtypes, each localized by its
		/// lowercase enum name and colored by group; e.g. Smith with extra Priest gives the Smith
		/// color tag, "Smith", then " / " and the Priest color tag with "Priest".
		/// </summary>
		public string TalentSubType() {
			string color0;
			switch (talentSubType) {
				case TalentSubtype.None:
					color0 = "";
					break;
				case TalentSubtype.Smith:
				case TalentSubtype.Engineer:
				case TalentSubtype.Alchemist:
					color0 = "#DA6244";
					break;
				case TalentSubtype.Templar:
				case TalentSubtype.Priest:
				case TalentSubtype.Paladin:
					color0 = "#CD8A11";
					break;
				case TalentSubtype.Elementalist:
				case TalentSubtype.Necromancer:
				case TalentSubtype.Bloodmancer:
					color0 = "#AE3FF4";
					break;
				default:
					color0 = "";
					break;
			}
			
			string color2;
			switch (talentExtraType) {
				case TalentSubtype.None:
					color2 = "";
					break;
				case TalentSubtype.Smith:
				case TalentSubtype.Engineer:
				case TalentSubtype.Alchemist:
					color2 = "#DA6244";
					break;
				case TalentSubtype.Templar:
				case TalentSubtype.Priest:
				case TalentSubtype.Paladin:
					color2 = "#CD8A11";
					break;
				case TalentSubtype.Elementalist:
				case TalentSubtype.Necromancer:
				case TalentSubtype.Bloodmancer:
					color2 = "#AE3FF4";
					break;
				default:
					color2 = "";
					break;
			}
			
			//  <subtype with tranlation> / <subtype with tranlation>
			string subtypesDisplay = talentSubType == TalentSubtype.None ? "" : Intl.Get(talentSubType.ToString().ToLower(), talentSubType.ToString());
			
			// The extra type is added only when it differs from the main one and falls in a
			// colored group, so None or an unlisted value adds nothing.
			if (talentExtraType != talentSubType && color2 != "") {
				subtypesDisplay += " / <color="+color2+">"+ Intl.Get(talentExtraType.ToString().ToLower(), talentExtraType.ToString());
			}
			
			return color0 != "" ? "<color="+color0+">"+subtypesDisplay : subtypesDisplay;
		}

		public HitboxType TalentHitType() {
			// First SkillNonRegular action, consulted only in the default case.
			SkillNonRegular skillPrefab = (SkillNonRegular) this.actions.FirstOrDefault(a => a is SkillNonRegular);
			
			// These staff ids bypass the skill prefab lookup.
			switch (this.id) {
				case "skeletonstaff":
					return HitboxType.Physical;
				case "skeletonstaff_fire":
				case "skeletonstaff_slime":
				case "skeletonstaff_ice":
					return HitboxType.Magical;
				default: {
					if (skillPrefab != null) {
						return skillPrefab.prefab.GetComponent<Skill>().hitboxType;
					}
					break;
				}
			} 
			
			// Also reached when there is no SkillNonRegular action.
			return HitboxType.Physical;
		}

		/// <summary>
		/// Builds a filter on a new child GameObject and keeps it; when the builder returns null
		/// the child is logged and destroyed so no empty child remains. Each call replaces atb with
		/// a fresh builder.
		/// </summary>
		public void CreateFilter(FilterTypes filterType) {
			this.atb = new ActionTypeBuilder();
			
			GameObject actionTriggerTree = new GameObject();
			actionTriggerTree.transform.parent = this.gameObject.transform;

			Filter filter = this.atb.GetFilter(filterType, actionTriggerTree);

			if (filter != null) {
				actionTriggerTree.name = "Filter - " + filterType.ToString();
				this.filters.Add(filter);
			}
			else {
				Debug.Log("FALHA AO CONSTURIR ACTION!");
				Destroy(actionTriggerTree);
			}
		}

		public void LevelUp() {
			// Increments first, then clamps per type: Weapon, TalentTree, Fusion and Glyph stop at
			// 4, Rune at 25, Ability at 19 (99 for Loyalty); other types are not clamped.
			talentLevel++;

			switch (talentType) {
				case TalentType.Weapon:
				case TalentType.TalentTree:
				case TalentType.Fusion:
				case TalentType.Glyph:
					talentLevel = Mathf.Clamp(talentLevel, 0, 4);
					break;
				case TalentType.Rune:
					talentLevel = Mathf.Clamp(talentLevel, 0, 25);
					break;
				case TalentType.Ability:
					talentLevel = Mathf.Clamp(talentLevel, 0, talentSubType !=
					                                           TalentSubtype.Loyalty
						? 19
						: 99);
					break;
			}

			try {
				// Because the check is level 4 or more, each further level up on one of these ids
				// sends its message again.
				if (talentLevel >= 4) {
					switch (this.id) {
						case "holybible":
							com.ootii.Messages.MessageDispatcher.SendMessage("unlock-rhys", 0);
							break;
						case "thunder-staff":
							com.ootii.Messages.MessageDispatcher.SendMessage("unlock-lance", 0);
							break;
						case "firestaff":
							com.ootii.Messages.MessageDispatcher.SendMessage("unlock-hellfirestaff", 0);
							break;
						case "froststaff":
							com.ootii.Messages.MessageDispatcher.SendMessage("unlock-glacialstaff", 0);
							break;
						case "glacialstaff":
							com.ootii.Messages.MessageDispatcher.SendMessage("unlock-frostscythe", 0);
							break;
					}
				}
			}
			catch (Exception e) {
				Debug.LogError(e);
			}

			// Each action reacts to the new level; one failing action is logged and does not stop
			// the rest.
			foreach (Action action in this.actions) {
				if (action != null) {
					try {
						action.OnLevelIncrement();
					} catch (Exception e) {
						Debug.LogError(e);
					}
				}
			}

			// Recomputes interval and amountToTrigger from the new level.
			IntervalScaleCheck();
			TriggerAmountCheck();
		}

		/// <summary>
		/// Same pattern as CreateFilter, for actions.
		/// </summary>
		public void CreateAction(ActionTypes actionType) {
			atb = new ActionTypeBuilder();

			GameObject actionTriggerTree = new GameObject();
			actionTriggerTree.transform.parent = gameObject.transform;

			Action action = atb.GetAction(actionType, actionTriggerTree);

			if (action != null) {
				actionTriggerTree.name = "Action - " + actionType;
				actions.Add(action);
			}
			else {
				Debug.Log("FALHA AO CONSTURIR ACTION!");
				Destroy(actionTriggerTree);
			}
		}

		private void Start()
		{
			// Start wires the cooldown end, stamps identity, and registers trigger listeners.
			this._cdPxTimer.OnTimerEnd += this.CooldownReset;
			
			createdAt = Time.time;
			sk = AutoIncrement.GetUniqueRuntimeNumber();
			
			// These trigger kinds are driven elsewhere: None by Init, OnEachFrame by Update,
			// OnInterval by InvokeRepeating and OnPickUpXp by the message dispatcher below; the
			// rest listen on the proxy, which Init must already have set.
			if (trigger != TriggerType.None && trigger != TriggerType.OnEachFrame && trigger != TriggerType.OnInterval && trigger != TriggerType.OnPickUpXp) {
				this.proxy.AddListener (trigger, OnEvent);
			}

			if (trigger == TriggerType.OnPickUpXp) {
				com.ootii.Messages.MessageDispatcher.AddListener("PickUpXP", OnPickUpXP);
			}
			
			// Same computation as in Init; stacksCurve is truncated, so 3.9 gives 3, and
			// maxStacksScales needs an entry at the current level.
			if (maxStacksUpgrade) {
				if (maxStacksCurve) {
					maxStacks = (int) stacksCurve.Evaluate(this.talentLevel);
				} else {
					maxStacks = maxStacksScales[this.talentLevel];
				}
			}
			
			RefreshDynamicTriggers();
		}
		
		/// <summary>
		/// Bound to the cooldown timer's end in Start.
		/// </summary>
		private void CooldownReset() {
			this.isOnCooldown = false;
		}

		private void OnDestroy()
		{
		}
		
		/// <summary>
		/// Each PickUpXP message runs the talent once as emitter with no source action.
		/// </summary>
		private void OnPickUpXP(com.ootii.Messages.IMessage rmessage) {
			Process(null, this.proxy, true, null, this.hook);
		}

		/// <summary>
		/// Copies the saved level for this id, searching offensive, defensive, then character
		/// talents so the first match wins; with no save instance or no match the current level
		/// stays.
		/// </summary>
		public void TalentLevelCheck() {
			if (ScarletSave.Instance == null) { return; }
			
			List<TalentState> temporaryDictionary = new List<TalentState>();
			temporaryDictionary.AddRange(ScarletSave.Instance.offensiveTalents.Values);
			temporaryDictionary.AddRange(ScarletSave.Instance.defensiveTalents.Values);
			temporaryDictionary.AddRange(ScarletSave.Instance.characterTalents.Values);

			TalentState foundTalent = temporaryDictionary.FirstOrDefault(t => t.id == this.id);

			if(foundTalent != null)
			{
				this.talentLevel = foundTalent.talentLevel;
			}
		}

		/// <summary>
		/// Only refreshes ccValue; does nothing when curveScaling is off.
		/// </summary>
		private void TalentCurveCheck() {
			if (!curveScaling) return;
			ccValue = curve.Evaluate(talentLevel);
		}

		/// <summary>
		/// Returns the level value as int or float: the curve result is truncated for int (2.8
		/// gives 2), the scaling list is read at talentLevel, and any other T gives default(T).
		/// </summary>
		public T LevelValue<T>() {
			bool curveTest = this.curveScaling;
			
			if (typeof(T) == typeof(int)) {
				return (T)(Object)((curveTest)?(int)GetCurrentCurveValue():this.scaling[this.talentLevel]);
			} else {
				if (typeof(T) == typeof(float)) {
					return (T)(Object)((curveTest)?(float)GetCurrentCurveValue():(float)this.scaling[this.talentLevel]);
				}
			}

			return default(T);
		}

		//Description helper methods
		public float GetCurrentCurveValue()
		{
			// Also updates ccValue as a side effect.
			return (this.ccValue = this.curve.Evaluate((float)this.talentLevel));
		}

		public float GetCurveValueAtLevel(int level)
		{
			return this.curve.Evaluate((float)level);
		}
		
		/// <summary>
		/// Editor preview holding 25 values, with level 1 at index 0, so index i holds level i + 1.
		/// </summary>
		private void GenerateCurveValues() {
			if (!curveScaling) return;
			CurveValues.Clear();
			
			for (int level = 1; level <= 25; level++)
			{
				float value = this.curve.Evaluate((float)level);
				CurveValues.Add(value);
			}
		}

		/// <summary>
		/// Runs in the editor when inspector values change, keeping the preview, amountToTrigger
		/// and interval in step with the current level.
		/// </summary>
		private void OnValidate() {
			GenerateCurveValues();
			TriggerAmountCheck();
			IntervalScaleCheck();
		}

		/// <summary>
		/// With triggerScale, amountToTrigger comes from the curve (truncated) or
		/// scaling[talentLevel]; otherwise the inspector value stays.
		/// </summary>
		private void TriggerAmountCheck() {

			if (triggerScale) {
				int f;
				if (curveScaling) {
					f = (int) curve.Evaluate(talentLevel);
				} else {
					f = scaling[talentLevel];
				}

				amountToTrigger = f;
			}
		}

		/// <summary>
		/// Same for interval, held as an int first, so a curve value of 1.5 gives an interval of 1.
		/// </summary>
		private void IntervalScaleCheck() {

			if (intervalScale) {
				int f;
				if (curveScaling) {
					f = (int) curve.Evaluate(talentLevel);
				} else {
					f = scaling[talentLevel];
				}

				interval = f;
			}
		}
		
		/// <summary>
		/// Parameterless entry used as the OnAddFollower handler.
		/// </summary>
		public void CallProcess() {
			Process(null, proxy, true, null, hook);
		}

		/// <summary>
		/// Starts the talent with its owner proxy; Refresh calls it again to restart it.
		/// </summary>
		public void Init(TalentProxy proxy, GameObject giftSender = null) {
			
			this.proxy = proxy;
			this.giftSender = giftSender;
			
			// Set when any level-derived step throws, e.g. a scaling list shorter than talentLevel
			// + 1; Init carries on and retries the save lookup near the end.
			bool isSpecialExceptionalInitUsed = false;
			
			try {
				TalentLevelCheck();
				TalentCurveCheck();
				TriggerAmountCheck();
				IntervalScaleCheck();

				if (maxStacksUpgrade) {
					if (maxStacksCurve) {
						maxStacks = (int) stacksCurve.Evaluate(this.talentLevel);
					} else {
						maxStacks = maxStacksScales[this.talentLevel];
					}
				}
			}
			catch (Exception e) {
				isSpecialExceptionalInitUsed = true;
				Debug.LogError(e);
			}

			try {
				if (sendUnlockableEventWhenInitialized) {
					// The event name is the talent id or eventName.
					com.ootii.Messages.MessageDispatcher.SendMessage(
						useIdAsEventName ? this.id : eventName, 0);
				}
			}
			catch (Exception e) {
				Debug.LogError(e);
			}

			// In Normal mode actions are set up before filters get their owners and before
			// triggers start; AtEndOfInit defers both until after the time limit is set; any other
			// mode does neither.
			if (this.actionLoadMode == ActionLoadMode.Normal) {
				foreach (Action action in this.actions) {
					if (action != null) {
						try {
							action.Setup(this, this.proxy);
						}
						catch (Exception e) {
							Debug.LogError(e);
						}
					}
				}
			}

			foreach (Filter filter in filters) {
				if (filter != null) {
					filter.ownerTalent = this;
					filter.ownerProxy = this.proxy;
				}
			}

			if (this.actionLoadMode == ActionLoadMode.Normal) {
				if (this.trigger == TriggerType.None) {
					// Talents with no trigger fire once here on each Init.
					Process(null, proxy, true, null, hook);
				}

				if (this.trigger == TriggerType.OnEcho) {
					com.ootii.Messages.MessageDispatcher.AddListener(this.echo, OnEcho);
				}

				if (this.trigger == TriggerType.OnInterval) {
					// First call at once, then every interval seconds; Refresh cancels it before
					// rerunning Init so repeats do not pile up.
					InvokeRepeating("OnInterval", 0, interval);
				}
			}

			if (trigger == TriggerType.OnAddFollower && SummonManager.Instance != null) {
				// Removing before adding keeps one subscription even when Refresh calls Init
				// again.
				SummonManager.Instance.OnAddFollower -= CallProcess;
				SummonManager.Instance.OnAddFollower += CallProcess;
			}

			if (enableTimeLimit) {
				float varTime;
				if (scaleTime) {
					if (curveTimeScale) {
						// The duration is the curve value, a scaleTimeList entry or time, each
						// multiplied by the integer value of unit.
						varTime = timeScaleCurve.Evaluate(this.talentLevel) * (int)unit;
					} else {
						varTime = (scaleTimeList[this.talentLevel]) * (int)unit;
					}
				} else {
					varTime = (time) * (int)unit;
				}

				buffClock.StartTimer(varTime);
				// buffClock tracks the remaining time while this Invoke does the destruction;
				// Refresh cancels it before Init schedules a new one.
				Invoke("TimedAutoDestruction", varTime);
			}

			if (isSpecialExceptionalInitUsed) {
				try {
					TalentLevelCheck();
				}
				catch (Exception e) {
					Debug.LogError(e);
				}
			}

			if (actionLoadMode == ActionLoadMode.AtEndOfInit) {
				foreach (Action action in actions) {
					if (action != null) {
						try {
							action.Setup(this, this.proxy);
						}
						catch (Exception e) {
							Debug.LogError(e);
						}
					}
				}

				if (actionLoadMode == ActionLoadMode.AtEndOfInit) {
					if (this.trigger == TriggerType.None) {
						Process(null, proxy, true, null, hook);
					}

					if (this.trigger == TriggerType.OnEcho) {
						com.ootii.Messages.MessageDispatcher.AddListener(this.echo, OnEcho);
					}

					if (this.trigger == TriggerType.OnInterval) {
						InvokeRepeating("OnInterval", 0, interval);
					}
				}
			}

			// The talent with staticSealId removes and re-adds its proxy listener on every Init.
			if (id == staticSealId && proxy != null) {
				if (trigger != TriggerType.None && trigger != TriggerType.OnEachFrame && trigger != TriggerType.OnInterval) {
					this.proxy.RemoveListener (trigger, OnEvent);
				}
				if (trigger != TriggerType.None && trigger != TriggerType.OnEachFrame && trigger != TriggerType.OnInterval && trigger != TriggerType.OnPickUpXp) {
					this.proxy.AddListener (trigger, OnEvent);
				}
			}
		}

		/// <summary>
		/// Runs once per message on the echo channel.
		/// </summary>
		public void OnEcho(com.ootii.Messages.IMessage message) {
			Process(null, this.proxy, true, null, this.hook);
		}

		/// <summary>
		/// Lets each dynamic trigger subscribe for this talent; Start calls it and Dispose undoes
		/// it through ClearDynamicTriggers.
		/// </summary>
		void RefreshDynamicTriggers()
		{
			foreach(DynamicTrigger d in dynamicTriggers)
			{
				if(d != null)
				{
					d.ListenToEvents(this);
				}
			}
		}
		
		void ClearDynamicTriggers()
		{
			foreach(DynamicTrigger d in dynamicTriggers)
			{
				if(d != null)
				{
					d.Clear();
				}
			}
		}

		/// <summary>
		/// Invoked by InvokeRepeating; the timer is evaluated before processing and restarted with
		/// interval once it has stopped.
		/// </summary>
		private void OnInterval() {
			if(intervalTimer.IsRunning)
			{
				intervalTimer.Evaluate();
			}
			
			Process(null, proxy, true, null, this.hook);
			
			if(!intervalTimer.IsRunning)
			{
				intervalTimer.StartTimer(interval, true);
			}
		}

		/// <summary>
		/// Dispose comes first so listeners and counters are cleared; a pooled object keeps its
		/// fields for reuse, which is why the counters are reset.
		/// </summary>
		public void TimedAutoDestruction() {
			Dispose();

			if (poolable) {
				LeanPool.Despawn(gameObject, 0);
			} else {
				Destroy(gameObject);
			}
		}

		/// <summary>
		/// Ignores incomplete payloads and those whose emitter side or hook differ from this
		/// talent's; errors while processing are logged.
		/// </summary>
		private void OnEvent(Payload payload) {
			try {
				if (payload != null && payload.action != null && payload.handler != null && payload.proxy != null && payload.isEmitter == From && payload.hook == hook) {
					Process(payload.action, payload.proxy, payload.isEmitter, payload.handler, this.hook);
				}
			}
			catch (Exception e) {
				Debug.LogError(e);
			}
		}

		/// <summary>
		/// Always processes as emitter with no handler, whatever isEmitter and handler are passed.
		/// </summary>
		public void ProcessTalentExternal(IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook) {
			Process(action, proxy, true, null, hook);
		}
		
		/// <summary>
		/// Core step: limit check, counting, filters, then actions and an optional self-destruct.
		/// </summary>
		private void ProcessSimple(IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
		{
			if (enableTriggerLimit) {
				// With TriggerLimit 3, calls raise the counter to 1 through 4; the fourth passes
				// this check (3 is not above 3), acts, then auto-destructs below; any later call
				// returns here.
				if (this._currentTriggerLimit > this.TriggerLimit) { return; }
			}
			
			// Both counters rise before the filters, so denied calls still count toward
			// amountToTrigger and the limit.
			this._timesTrigger++;
			this._currentTriggerLimit++;

			foreach (Filter filter in filters) {
				if (filter != null) {
					// The first failing filter makes every action Deny and ends the call.
					if (!filter.Validate(action, proxy, isEmitter, handler, hook)) {
						foreach (Action a0 in this.actions) {
							if (a0 != null) {
								a0.Deny(id, action, proxy, isEmitter, handler, hook);
							}
						}

						return;
					}
				}
			}
			// With amountToTrigger 2, actions act on the third counted call; with reset the count
			// restarts so every third call acts, otherwise every call from the third on.
			if (this._timesTrigger > amountToTrigger){
				if (resetWhenReachAmountToTrigger) {
					_timesTrigger = 0;
				}

				// The cooldown starts on a call that acts, and that call still acts; Process skips
				// later calls until the timer ends.
				if (hasCooldown && !this.isOnCooldown && !this._cdPxTimer.IsRunning) {
					this.isOnCooldown = true;
					this._cdPxTimer.StartTimer(this.cdAmount);
				}
			
				foreach (Action a in this.actions) {
					if (a != null) {
						a.Act(id, action, proxy, isEmitter, handler, hook);
					}
				}
			}

			if (enableTriggerLimit) {
				if (this._currentTriggerLimit > this.TriggerLimit && autoDestructOnReachTriggerLimit) {
					Dispose();

					if (poolable) {
						LeanPool.Despawn(gameObject, 0);
					} else {
						Destroy(gameObject);
					}
				}
			}

		}

		private void ProcessCooldown(IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
		{
			if (!this.isOnCooldown)
			{
				ProcessSimple(action, proxy, isEmitter, handler, hook);
			}
		}

		/// <summary>
		/// Routes through the cooldown gate only when hasCooldown is set.
		/// </summary>
		void Process(IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
		{
			if(this.hasCooldown)
			{
				ProcessCooldown(action, proxy, isEmitter, handler, hook);
			}
			else{
				ProcessSimple(action, proxy, isEmitter, handler, hook);
			}
		}

		/// <summary>
		/// Resets the counters so a pooled instance starts fresh, detaches from the proxy lists and
		/// the listeners this talent adds, and disposes actions; one action's error does not stop
		/// the rest.
		/// </summary>
		public void Dispose() {
			_currentTriggerLimit = 0;
			_timesTrigger = 0;

			this.proxy.RemoveTalentFromProxyLists(this.id, this.sk);

			foreach (Action a in actions) {
				if (a != null) {
					try {
						a.Dispose();
					} catch (Exception e) {
						Debug.LogError(e);
					}
				}
			}

			// Excludes the same trigger kinds as Start's proxy registration.
			if ((this.proxy != null)
			    && trigger != TriggerType.None
			    && trigger != TriggerType.OnEachFrame
			    && trigger != TriggerType.OnInterval
			    && trigger != TriggerType.OnPickUpXp) {
				this.proxy.RemoveListener (trigger, OnEvent);
			}
			
			try {
				if (this.trigger == TriggerType.OnEcho) {
					com.ootii.Messages.MessageDispatcher.RemoveListener(this.echo, OnEcho);
				}
				if (this.trigger == TriggerType.OnPickUpXp) {
					com.ootii.Messages.MessageDispatcher.RemoveListener("PickUpXP", OnPickUpXP);
				}
				if (this.trigger == TriggerType.OnAddFollower && SummonManager.Instance != null) {
					SummonManager.Instance.OnAddFollower -= CallProcess;
				}
				ClearDynamicTriggers();
			}
			catch (Exception e) {
				Debug.LogError(e);
			}
		}

		/// <summary>
		/// Called when the talent is applied again: the unscaled limit can grow by one, and when
		/// stacks refresh the pending destruction and interval calls are cancelled and Init reruns,
		/// restarting the duration.
		/// </summary>
		public void Refresh(TalentProxy proxy, GameObject giftSender = null) {

			if (incrementTriggerLimitWheneverRefreshed) {
				Debug.Log("Refreshou!");
				triggerLimit++;
			}

			if (refreshStackEveryTimeANewStackIsAdded) {
				CancelInvoke("TimedAutoDestruction");
				CancelInvoke("OnInterval");
				Init(proxy, giftSender);
			}
		}

		/// <summary>
		/// OnEachFrame talents process every frame; the cooldown flag is also cleared whenever its
		/// timer is not running.
		/// </summary>
		private void Update() {
			if (trigger == TriggerType.OnEachFrame) {
				Process(null, proxy, true, null, hook);
			}
			
			if (!this._cdPxTimer.IsRunning)
			{
				this.isOnCooldown = false;
			}
		}

		/// <summary>
		/// Snapshot of id and level only, in the save's TalentState form.
		/// </summary>
		public TalentState GetState() {
			return new TalentState {id = this.id, talentLevel = this.talentLevel};
		}

		/// <summary>
		/// Adds a static variable holding the curve at levels 0 to valueCount - 1; valueCount 0
		/// adds one with no values.
		/// </summary>
		public void ExtractCurveValues(string variable = "{v}", int valueCount = 0) {
			TalentDescriptionStaticVariable variables = new TalentDescriptionStaticVariable();

			variables.variable = variable;
			
			for (int i = 0; i < valueCount; i++)
			{
				variables.value.Add(GetCurveValueAtLevel(i));
			}
			
			this.staticVariables.Add(variables);
		}

		/// <summary>
		/// A SkillNonRegular action supplies the whole description unless skipNonRegular; otherwise
		/// the localized text, or the raw description if blank, has each static variable filled for
		/// the given level.
		/// </summary>
		public string GetDescription(int level) {
			SkillNonRegular aAction = (SkillNonRegular)
				this.actions.FirstOrDefault(a => a != null && a is SkillNonRegular);
			
			if (aAction != null && !skipNonRegular) {
				return aAction.GetDescriptionAtLevel(level);
			}

			string newDesc = Intl.Get(id + "-description", description);

			if (string.IsNullOrWhiteSpace(newDesc)) {
				newDesc = description;
			}

			foreach (TalentDescriptionStaticVariable staticVariable in staticVariables) {
				if (staticVariable != null) {
					newDesc = staticVariable.Parse(newDesc, level);
				}
			}

			return newDesc;
		}

		/// <summary>
		/// Like GetDescription at the current level clamped to 0..25, but it ignores
		/// skipNonRegular; with forceDescriptionAlwaysToFirstLevel it passes the unclamped level
		/// and the flag to Parse.
		/// </summary>
		public override string ToString() {
			SkillNonRegular aAction = (SkillNonRegular)
				actions.FirstOrDefault(a => a != null && a is SkillNonRegular);

			if (aAction != null) {
				return aAction.Description;
			}

			string newDesc = Intl.Get(id + "-description", description);

			if (string.IsNullOrWhiteSpace(newDesc)) {
				newDesc = description;
			}

			foreach (TalentDescriptionStaticVariable staticVariable in staticVariables) {
				if (staticVariable != null) {
					if (this.forceDescriptionAlwaysToFirstLevel) {
						newDesc = staticVariable.Parse(newDesc, this.talentLevel, this.forceDescriptionAlwaysToFirstLevel);
					}
					else {
						newDesc = staticVariable.Parse(newDesc, Mathf.Clamp(this.talentLevel, 0, 25));
					}
				}
			}

			return newDesc;
		}
	}

	/// <summary>
	/// Adapts pipeline lifecycle callbacks into TalentProxyEvent invocations, each tagged with its
	/// hook and this handler; PK and SK are the keys given at construction.
	/// </summary>
	public class TalentActionHandler : IActionPipelineHandler {
		string _pk;
		string _sk;

		public TalentActionHandler(string pk, string sk) {
			this._pk = pk;
			this._sk = sk;
		}

		public string PK => _pk;

		public string SK => _sk;

		public void OnCancelAction(IAction action, bool isEmitter) {
			try {
				// proxy is not set on these payloads, and OnEvent ignores payloads with a null
				// proxy, so they reach a talent only if proxy is filled in on the way.
				OnCancelActionEvent?.Invoke(new Payload(){action = action, isEmitter = isEmitter, handler = this, hook = LifeCycleHook.OnCancel});
			}
			catch (Exception e) {
				Debug.LogError(e);
			}
		}

		public void OnCompleteAction(IAction action, bool isEmitter) {
			try {
				OnCompleteActionEvent?.Invoke(new Payload(){action = action, isEmitter = isEmitter, handler = this, hook = LifeCycleHook.OnComplete});
			}
			catch (Exception e) {
				Debug.LogError(e);
			}
		}

		/// <summary>
		/// No event is raised for execution.
		/// </summary>
		public void OnExecuteAction(IAction action, bool isEmitter) {
		}

		public void OnPostPublishAction(IAction action, bool isEmitter) {
			try {
				OnPostPublishActionEvent?.Invoke(new Payload(){action = action, isEmitter = isEmitter, handler = this, hook = LifeCycleHook.OnPostPublish});
			}
			catch (Exception e) {
				Debug.LogError(e);
			}
		}

		public void OnPreExecuteAction(IAction action, bool isEmitter) {
			try {
				OnPreExecuteActionEvent?.Invoke(new Payload(){action = action, isEmitter = isEmitter, handler = this, hook = LifeCycleHook.OnPreExecute});
			}
			catch (Exception e) {
				Debug.LogError(e);
			}
		}

		public void OnPublishAction(IAction action, bool isEmitter) {
			try {
				OnPublishActionEvent?.Invoke(new Payload(){action = action, isEmitter = isEmitter, handler = this, hook = LifeCycleHook.OnPublish});
			}
			catch (Exception e) {
				Debug.LogError(e);
			}
		}

		/// <summary>
		/// One event per lifecycle hook; unassigned events are skipped by the null-conditional
		/// calls.
		/// </summary>
		public TalentProxyEvent OnCancelActionEvent;
		public TalentProxyEvent OnCompleteActionEvent;
		public TalentProxyEvent OnPostPublishActionEvent;
		public TalentProxyEvent OnPreExecuteActionEvent;
		public TalentProxyEvent OnPublishActionEvent;
	}

	/// <summary>
	/// Carries one lifecycle notification; OnEvent requires action, proxy and handler to be
	/// non-null.
	/// </summary>
	public class Payload {
		public IAction action;
		public TalentProxy proxy;
		public bool isEmitter;
		public IActionPipelineHandler handler;
		public LifeCycleHook hook;
	}
}
