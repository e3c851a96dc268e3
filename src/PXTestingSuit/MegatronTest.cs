/*
 * Base for tests run by Megatron. ExecuteTest waits two seconds, starts the timeout timer and
 * calls BootstrapTest. A subclass overrides BootstrapTest to assign TestingRoutine and fill
 * Results, and ExecuteTest then waits on that routine before setting Done. Megatron reads Results
 * afterwards to count successes and failures.
 */
using Dravirel.Helpers;
using AlmeTro.RPG;
using JALMEFEN.HitboxSystem;
using UnityEngine;
using GartaRel;
using TalvoNo;
using MEC;
using System.Collections.Generic;
using System;
using System.Collections;

namespace PXTestingSuit
{
	public class MegatronTest : MonoBehaviour {
		public Megatron Megatron {
			get {
				return Megatron.Instance;
			}
		}

		private PXTimer _timer = new PXTimer();

        public List<MegatronTestResult> Results { get; protected set; } = new List<MegatronTestResult>();
        public TalentProxy PlayerProxy {
			get {
				return AlmeTro.RPG.Hero.Instance.TalentProxy;
			}
		}
		public Hurtbox PlayerHurtbox {
			get {
				return AlmeTro.RPG.Hero.Instance.Hurtbox;
			}
		}
		public bool Done { get; private set; }
        protected float TimeOut { get { return 30f; } }

        public CoroutineHandle TestingRoutine { get; protected set; }
        
        public GartaRel.Heroes CurrentHero;

        public IEnumerator<float> ExecuteTest() {
			yield return Timing.WaitForSeconds(2f);
            _timer.StartTimer(TimeOut, true);
			Done = false;
			BootstrapTest ();
            // Waits on whatever handle BootstrapTest left in TestingRoutine.
            yield return Timing.WaitUntilDone(TestingRoutine);
            Done = true;
        }

		protected virtual void BootstrapTest () {

		}
	}

    [Serializable]
    public class MegatronTestResult
    {
        public string TestDescription;
        /// <summary>
        /// Megatron counts a result as a failure when this is false.
        /// </summary>
        public bool success;
        public string msg = "";
        public MegatronTestResult(string testDescription, bool success, string msg)
        {
            this.TestDescription = testDescription;
            this.success = success;
            this.msg = msg;
        }
    }
}
