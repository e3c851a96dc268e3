/*
 * Drives a talent picker that serves both level-ups and a vendor shop, with the mode chosen by
 * VendorMode. Open resets state and fades the panel in, then StartTween pops each talent viewer in
 * one after another. The first finished scale tween sets _loaded, which gates key selection and
 * the per-frame hold-to-reroll and hold-to-banish checks in Update. Init fills the viewers from a
 * talent list, normally one drawn from Shuffler. Clicked applies a pick: in vendor mode it charges
 * the discounted gold, otherwise it spends a level point, then levels up or adds the talent on the
 * hero and either refills the choices or closes the UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.ootii.Messages;
using DG.Tweening;
using JALMEFEN.Audio;
using JALMEFEN.Input;
using JALMEFEN.UI;
using GartaRel.Talents;
using AlmeTro;
using AlmeTro.RPG;
using TalvoNo;
using UnityEngine;
using TMPro;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;
	
#pragma warning disable
namespace GartaRel.Relics
{
	public class LevelUPUIController : UIController
	{
		/// <summary>
		/// Set by Awake; RerollBehaviour refills the choices through it.
		/// </summary>
		public static LevelUPUIController Instance;

		void Awake()
		{
			Instance = this;
		}

		protected override IEnumerator Start()
		{
			yield return base.Start();
			// The three selection actions pick viewer slots 0, 1 and 2; Select ignores them until
			// the panel is active and loaded.
			PXInputManager.Input.UI.SelectionOne.performed += _ => Select(0);
			PXInputManager.Input.UI.SelectionTwo.performed += _ => Select(1);
			PXInputManager.Input.UI.SelectionThree.performed += _ => Select(2);
			// Subscribed once here, so viewer clicks and selection changes reach Clicked and
			// Selected for the life of this controller.
			foreach (var talent in talents)
			{
				talent.Clicked += Clicked;
				talent.Selected += Selected;
			}
		}

		void Update()
		{
			// Reroll and banish holds are off in vendor mode and until the first pop-in tween has
			// completed.
			if (!Active || !_loaded || VendorMode)
				return;
			RerollBehaviour();
			BanishBehaviour();
		}

		public override void Open()
		{
			base.Open();
			// Cleared so input stays ignored until the scale tween started by StartTween
			// completes.
			_loaded = false;
			rerollAmount.text = Shuffler.Instance.currentReshuffle.ToString();
			banishAmount.text = Shuffler.Instance.currentBanish.ToString();
			canvasGroup.alpha = 0;
			// SetUpdate(true) runs the fade on unscaled time, so it still plays when
			// Time.timeScale is zero.
			canvasGroup.DOFade(1, fadeDuration).SetEase(fadeEase).SetUpdate(true).timeScale = 1;
			banishObject.gameObject.SetActive(Shuffler.Instance.currentBanish > 0);
			HandleVendor();
			StartCoroutine(StartTween());
		}

		public override void Close()
		{
			base.Close();
			if (VendorManager.Instance != null && VendorMode)
				VendorManager.Instance.vendorOpen = false;
		}

		/// <summary>
		/// Assigns t[i] to viewer i, so t must not be longer than the talents list; viewers past
		/// t.Count keep their previous talent.
		/// </summary>
		public void Init(IReadOnlyList<Talent> t)
		{
			for (var i = 0; i < t.Count; i++)
			{
				talents[i].Init(t[i], VendorMode);
			}
		}

		void Select(int index)
		{
			if (!_loaded || !Active)
				return;
			Clicked(talents[index].talent);
		}

		void HandleVendor()
		{
			// Vendor mode shows its title, exit command and gold, and hides reroll and banish;
			// level-up mode is the reverse.
			hasBack = VendorMode;
			vendorTitle.SetActive(VendorMode);
			levelUpTitle.SetActive(!VendorMode);
			exitCommand.SetActive(VendorMode);
			rerollContainer.SetActive(!VendorMode);
			banishObject.gameObject.SetActive(!VendorMode);
			goldContainer.SetActive(VendorMode);
		}

		/// <summary>
		/// Hides and locks every viewer, reveals them one by one with delayToNextScale real seconds
		/// between them, then unlocks all buttons. With three viewers and the defaults, the last
		/// pop starts at 0.4 s and buttons unlock at 0.6 s, while _loaded turns true when the first
		/// 0.1 s tween ends.
		/// </summary>
		IEnumerator StartTween()
		{
			foreach (var talent in talents)
			{
				talent.gameObject.SetActive(false);
				talent.Button.interactable = false;
			}

			foreach (var talent in talents)
			{
				Obj(talent.GetComponent<RectTransform>(), talent);
				yield return new WaitForSecondsRealtime(delayToNextScale);
			}

			foreach (var talent in talents)
			{
				talent.Button.interactable = true;
			}
		}

		/// <summary>
		/// Shows the viewer at startScale, for example three times its size by default, and shrinks
		/// it to normal size on unscaled time.
		/// </summary>
		void Obj(RectTransform r, LevelTalentViewer l)
		{
			r.gameObject.SetActive(true);
			r.localScale = Vector3.one * startScale;
			r.DOScale(1, scaleDuration).SetEase(scaleEase).SetUpdate(true).OnComplete(() => _loaded = true).timeScale = 1; // do not remove the weird format
			AudioManager.Play("drop", "ui");
		}

		void RerollBehaviour()
		{
			rerollImage.fillAmount = _rerollTimer / holdDuration;
			// Checked before the increment below, so a completed hold fires on the following
			// frame.
			if (_rerollTimer > holdDuration && Shuffler.Instance.currentReshuffle > 0)
			{
				Shuffler.Instance.RerollSelection();
				rerollAmount.text = Shuffler.Instance.currentReshuffle.ToString();
				// -1 marks a reroll as spent: the hold branch then returns without charging, so
				// the action must be released, resetting the timer to 0, before another reroll can
				// charge.
				_rerollTimer = -1;
				Instance.Init(Shuffler.Instance.Get());
				StartCoroutine(StartTween());
			}

			if (PXInputManager.Input.UI.ActionTwo.inProgress && Shuffler.Instance.currentReshuffle > 0)
			{
				if (_rerollTimer >= holdDuration || _rerollTimer < 0)
					return;
				_rerollTimer += Time.unscaledDeltaTime;
				// The sixth argument grows from 1 to 2 as the hold fills, for example 1.5 at half
				// of holdDuration.
				AudioManager.Play("hold-charge", "sfx", 0, false, volume, 1 + _rerollTimer / holdDuration, -1, minimumDistance);
			}
			else
				_rerollTimer = 0;
		}

		void BanishBehaviour()
		{
			banishImage.fillAmount = _banishTimer / holdDuration;
			// Banish is offered only for a selected viewer with isNew set whose talent is not of
			// the Loyalty subtype.
			banishObject.gameObject.SetActive(_current != null && _current.isNew && _current.talent.talentSubType != TalentSubtype.Loyalty);
			if (_banishTimer > holdDuration && Shuffler.Instance.currentBanish > 0)
			{
				Shuffler.Instance.BanishSelection();
				// Records the banished id in Shuffler and hides only that viewer; the other
				// choices stay on screen.
				Shuffler.Instance.AddOnBanishList(_current.talent.id);
				banishAmount.text = Shuffler.Instance.currentBanish.ToString();
				_banishTimer = -1;
				_current.gameObject.SetActive(false);
			}

			// Charging also needs more than one visible choice or a spare reroll; with one visible
			// viewer and zero rerolls the hold never starts.
			if (PXInputManager.Input.UI.ActionThree.inProgress && Shuffler.Instance.currentBanish > 0 && _current != null &&
			    _current.isNew && _current.talent != null && _current.talent.talentSubType != TalentSubtype.Loyalty &&
			    (talents.Count(v => v.gameObject.activeSelf) > 1 || Shuffler.Instance.currentReshuffle > 0))
			{
				if (_banishTimer >= holdDuration || _banishTimer < 0)
					return;
				_banishTimer += Time.unscaledDeltaTime;
				AudioManager.Play("hold-charge", "sfx", 0, false, volume, 1 + _banishTimer / holdDuration, -1, minimumDistance);
			}
			else
				_banishTimer = 0;
		}

		/// <summary>
		/// A vendor purchase the player cannot afford exits early with an error sound. Each message
		/// send has its own try, so one failing listener does not stop the purchase or the talent
		/// from applying.
		/// </summary>
		void Clicked(Talent talent)
		{
			try
			{
				if (VendorMode)
				{
					// Discounted price floored to whole gold, with totalDeal divided by 100 as a
					// percentage.
					var m = Mathf.FloorToInt(talent.goldAmount - talent.goldAmount * (VendorManager.Instance.totalDeal / 100));
					if (GameManager.Instance.CanBuyOnVendor(m))
					{
						try
						{
							MessageDispatcher.SendMessage("VENDOR_SELL");
						}
						catch (Exception e)
						{
							Debug.LogError(e);
						}

						try
						{
							MessageDispatcher.SendMessage(gameObject, "vendor_sell_unlockable", m);
						}
						catch (Exception e)
						{
							Debug.LogError(e);
						}

						try
						{
							if (talent.id.ToLower().Contains("flask"))
								MessageDispatcher.SendMessage("vendor_sell_flask");
						}
						catch (Exception e)
						{
							Debug.LogError(e);
						}

						GameManager.Instance.BuyWithHunterPoints(m);
					}
					else
					{
						AudioManager.Play("error", "ui");
						return;
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogError(e);
			}

			try
			{
				MessageDispatcher.SendMessage("LevelUpTalent", 1.5f);
			}
			catch (Exception e)
			{
				Debug.LogError(e);
			}

			// close stays true unless the last level point was spent; in that case the UI closes
			// and no new choices are drawn.
			var close = true;
			if (!VendorMode)
			{
				ScarletLevel.Instance.points--;
				if (ScarletLevel.Instance.points < 1)
				{
					close = false;
					UIManager.Instance.Close(false);
				}
			}

			// Owned talents that are not artifacts level up in place; new talents and artifacts
			// are added through AddTalent.
			var existingTalent = Hero.Instance.TalentProxy.talents.FirstOrDefault(t => t.id == talent.id);
			if (existingTalent != null && existingTalent.talentType != TalentType.Artifact)
			{
				existingTalent.LevelUp();
			}
			else
			{
				Hero.Instance.TalentProxy.AddTalent(talent.gameObject, Hero.Instance.gameObject);
			}

			// A talentLevel of 4 plays the max-upgrade sound.
			AudioManager.Play(talent.talentLevel == 4 ? "talent-upgrade-max" : "talent-upgrade", "ui");
			if (close && !VendorMode)
				Init(Shuffler.Instance.Get());
			if (VendorMode)
				UIManager.Instance.Close(false);
			if (VendorManager.Instance != null)
				VendorManager.Instance.vendorOpen = false;
			StartCoroutine(StartTween());
		}

		/// <summary>
		/// Moves the banish prompt to the selected viewer's height and makes that viewer the banish
		/// target.
		/// </summary>
		void Selected(LevelTalentViewer viewer)
		{
			var vector3 = banishObject.position;
			vector3.y = viewer.transform.position.y;
			banishObject.position = vector3;
			_current = viewer;
		}

		public List<LevelTalentViewer> talents;

		public TextMeshProUGUI rerollAmount;

		public TextMeshProUGUI banishAmount;

		public Image banishImage;

		public Image rerollImage;

		public bool VendorMode { get; set; }

		/// <summary>
		/// Viewer last reported by Selected; BanishBehaviour acts on it.
		/// </summary>
		LevelTalentViewer _current;

		bool _loaded;

		/// <summary>
		/// Seconds the reroll action has been held: 0 when released, -1 after a reroll until
		/// release.
		/// </summary>
		float _rerollTimer;

		public float fadeDuration = 0.15f;

		public Ease fadeEase = Ease.InQuad;

		public Ease scaleEase = Ease.InCubic;

		public float scaleDuration = 0.1f;

		public RectTransform banishObject;

		public GameObject vendorTitle;

		public GameObject levelUpTitle;

		public GameObject exitCommand;

		public GameObject rerollContainer;

		public GameObject goldContainer;

		public float startScale = 3f;

		public float delayToNextScale = 0.2f;

		/// <summary>
		/// Hold time needed for both reroll and banish; also the divisor for their fill images.
		/// </summary>
		public float holdDuration = 2;

		/// <summary>
		/// Banish hold time, with the same 0 and -1 meanings as _rerollTimer.
		/// </summary>
		float _banishTimer;

		public float minimumDistance = 0.05f;

		public float volume = 0.05f;
	}
}
