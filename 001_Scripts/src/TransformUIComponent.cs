/*
 * Animates a HUD skill icon through a small state machine. The public ...Me methods switch state,
 * reset the shared m_duration and m_spd fields and apply starting colours; FixedUpdate then runs
 * the matching per-state method every tick, which advances m_duration until its phase ends.
 * StateChange keeps the previous state, and a per-state method that ends by calling StateChange
 * with the same state makes prevState equal the state, which it then reads as "entry animation
 * done". Some phases chain on their own: Wake ends in UnActiveMe, and UnReady ends in ReadyMe.
 * Start must run before any of this, since it finds the parts by name and scales them.
 */
using System.Timers;
public class TransformUIComponent : Template
{
	// PART LIST
	GameObject iconACW;
	GameObject iconCW;
	GameObject iconCentre;
	GameObject hotkey;

	GameObject ring;
	GameObject iconEffect;
	GameObject activeAura;

	// Colour
	Vector4 icoReadyColour = new Vector4(0.0f, 0.9764706f, 0.17254902f, 1.0f);
	/// <summary>
	/// Its alpha, 0.43137255, is the same value the ...Me methods pass to dim the hotkey.
	/// </summary>
	Vector4 icoUnReadyColour = new Vector4(0.7294118f, 0.7294118f, 0.7294118f, 0.43137255f);

	Vector4 ringUnReadyColour = new Vector4(0.7294118f, 0.7294118f, 0.7294118f, 1.0f);

	Vector4 icoEffectColour = new Vector4(0.12156863f, 0.5882353f, 0.21176471f, 1.0f);
	Vector4 auraColour = new Vector4(0.12156863f, 0.5882353f, 0.20784314f, 0.78431374f);

	// STATUS INITIATE
	float m_duration = 0;
	/// <summary>
	/// Per-tick step added to m_duration; each phase sets a start value, then speeds it up, slows
	/// it down or holds it. m_duration is the phase progress, usually 0 to 1, though Ready uses 0
	/// to 3.
	/// </summary>
	float m_spd = 0;

	// WAKE VARIABLES
	float wakeSpd = 0.1f;

	// UNREADY VARIABLES
	float unRdySpd = 0.01f;
	/// <summary>
	/// The speed and acceleration here drive the icon rotation in UnActive; the "2" values drive
	/// the ring shrink in UnReady.
	/// </summary>
	float unRdyAccel = 0.05f;
	float unRdyRotation = 30f;

	float unRdySpd2 = 0.001f;
	float unRdyAccel2 = 1.05f;
	float unRdyMax2 = 0.1f;
	float unRdyScale2 = 0.85f;

	// READY VARIABLES
	float rdySpd = 0.001f;
	float rdyAccel = 0.03f;

	/// <summary>
	/// The "2" values drive the first ring burst after the icon becomes ready, and the "3" values
	/// drive the repeating effect pulse.
	/// </summary>
	float rdySpd2 = 0.2f;
	float rdyDecel2 = 0.05f;
	float rdyMin2 = 0.03f;
	float rdyScale2 = 1.5f;
	float rdyIntervalDur = 1.5f;

	float rdySpd3 = 0.3f;
	float rdyDecel3 = 0.1f;
	float rdyMin3 = 0.03f;

	// ACTIVE VARIABLES
	public float actSpd = 0.1f;
	public float actDecel = 0.005f;
	public float actMin = 0.01f;

	/// <summary>
	/// idle has no branch in FixedUpdate, so nothing animates in it.
	/// </summary>
	enum States
	{
		idle, wake, sleep, unready, ready, active, unactive
	};
	States m_State = States.sleep;
	/// <summary>
	/// When prevState equals m_State, the current state's entry animation has finished.
	/// </summary>
	States prevState = States.sleep;

	public TransformUIComponent(uint e) : base(e) { }
	/// <summary>
	/// All part fields stay null until this runs, so no ...Me method or tick may come first.
	/// </summary>
	public override void Start()
	{
		iconACW = GOList.FindGameObjectName("IconAntiCW");
		iconCW = GOList.FindGameObjectName("IconCW");
		iconCentre = GOList.FindGameObjectName("IconCentre");

		activeAura = GOList.FindGameObjectName("ActiveAura");
		ring = GOList.FindGameObjectName("SkillRing");
		iconEffect = GOList.FindGameObjectName("IconEffect");
		hotkey = GOList.FindGameObjectName("TransHUD_HotKey");

		ScaleUI();
	}
	/// <summary>
	/// Each branch advances one step per call, so animation speed follows the tick rate, except
	/// Active, which also adds Time.deltaTime.
	/// </summary>
	public override void FixedUpdate()
	{
		switch (m_State)
		{
			case States.sleep: { Sleep(); break; }
			case States.wake: { Wake(); break; }
			case States.unready: { UnReady(); break; }
			case States.ready: { Ready(); break; }
			case States.active: { Active(); break; }
			case States.unactive: { UnActive(); break; }
			default: break;
		}
	}

	// ACTIVE
	public void ActiveMe()
	{
		// The guard stops a repeat call from restarting the animation. StateChange records the old
		// state here, so prevState is not active and Active runs its entry animation.
		if (m_State != States.active)
		{
			StateChange(States.active);
			defColour();
			IcoColour(icoReadyColour);
			iconACW.transform.rotation = new Vector3(0, 0, 0);
			iconCW.transform.rotation = new Vector3(0, 0, 0);

			// The aura is set fully opaque, while its "fadeAmount" uniform, driven by Active,
			// controls how much of it shows.
			UI.Widget_SetColor(activeAura.goId, 0, new Vector4(auraColour.x, auraColour.y, auraColour.z, 1.0f));
			UI.SetAlpha(hotkey.goId, 0, 1);

			m_duration = 0;
			m_spd = actSpd;
		}
	}
	public void Active()
	{
		// After the final StateChange(active) below, prevState is active, and every later tick
		// returns here.
		if (prevState == States.active) return;
		if (m_duration < 1)
		{
			float a = MathHelper.Lerp(0.9f, 0, m_duration);
			float scale = MathHelper.Lerp(0, 1, m_duration);
			ring.transform.scale = new Vector3(scale, scale, scale);
			UI.Widget_SetColor(ring.goId, 0, new Vector4(icoReadyColour.x, icoReadyColour.y, icoReadyColour.z, a));
			UI.Widget_UpdateUniform(activeAura.goId, 0, "fadeAmount", 0);
			m_duration += Time.deltaTime;
			if (m_spd > actMin)
			{ m_spd -= actDecel; }
			else { m_spd = actMin; }
		}
		// While m_duration is below 1, both this block and the one above run on the same tick, so
		// m_duration grows by deltaTime plus 0.05 per tick.
		if (m_duration < 2)
		{
			float fade = MathHelper.Lerp(0, 1, m_duration - 1);
			UI.Widget_UpdateUniform(activeAura.goId, 0, "fadeAmount", fade);
			m_duration += 0.05f;
		}
		// Sets the final look: aura at its own alpha, ring hidden at full size. Calling
		// StateChange with the same state ends the animation.
		if (m_duration >= 2)
		{
			UI.Widget_SetColor(activeAura.goId, 0, auraColour);
			UI.Widget_SetColor(ring.goId, 0, new Vector4(icoReadyColour.x, icoReadyColour.y, icoReadyColour.z, 0));
			ring.transform.scale = new Vector3(1, 1, 1);
			UI.Widget_UpdateUniform(activeAura.goId, 0, "fadeAmount", 1);
			StateChange(States.active);

		}
	}


	// READY
	public void ReadyMe()
	{
		// Reached directly or at the end of UnReady; either way prevState differs from ready, so
		// the rotation entry branch runs first.
		if (m_State != States.ready)
		{
			StateChange(States.ready);
			defColour();
			m_duration = 0;
			m_spd = rdySpd;
			UI.SetAlpha(hotkey.goId, 0, 1);
		}
	}
	public void Ready()
	{
		// The loop branch has four bands of m_duration: a ring burst (0 to 1.12), a hold (1.12 to
		// 2), an effect pulse (2 to 3), then a jump back to 1.12. So the burst plays once and the
		// hold and pulse repeat.
		if (prevState == States.ready)
		{
			if (m_duration < 1.12)
			{
				float ringAlpha = MathHelper.Lerp(0.9f, 0f, m_duration);
				float effAlpha = MathHelper.Lerp(0.9f, 0f, m_duration * 0.9f);
				float effScale = MathHelper.Lerp(1f, rdyScale2, m_duration);
				float ringScale = MathHelper.Lerp(0, 1, m_duration);

				ring.transform.scale = new Vector3(ringScale, ringScale, ringScale);
				iconEffect.transform.scale = new Vector3(effScale, effScale, effScale);

				UI.Widget_SetColor(ring.goId, 0, new Vector4(icoReadyColour.x, icoReadyColour.y, icoReadyColour.z, effAlpha));
				UI.Widget_SetColor(iconEffect.goId, 0, new Vector4(icoEffectColour.x, icoEffectColour.y, icoEffectColour.z, ringAlpha));

				m_duration += m_spd;
				// m_spd starts at rdySpd2 (0.2) and drops by rdyDecel2 each tick. It is set to
				// rdyMin2 only once it is no longer above it.
				if (m_spd > rdyMin2) { m_spd -= rdyDecel2; }
				else { m_spd = rdyMin2; }
			}
			else if (m_duration < 2)
			{
				// Snaps the burst to its end values each tick, so the hold starts from a known
				// look.
				ring.transform.scale = new Vector3(1f, 1f, 1f);
				iconEffect.transform.scale = new Vector3(rdyScale2, rdyScale2, rdyScale2);
				UI.Widget_SetColor(ring.goId, 0, new Vector4(icoReadyColour.x, icoReadyColour.y, icoReadyColour.z, 0));
				UI.Widget_SetColor(iconEffect.goId, 0, new Vector4(icoEffectColour.x, icoEffectColour.y, icoEffectColour.z, 0.0f));

				m_spd = rdySpd3; 
				// Fixed step of 1/90 per tick, so the 0.88-wide hold lasts about 80 ticks.
				m_duration += 1f / (60 * rdyIntervalDur);
			}
			else if (m_duration < 3)
			{
				// m_spd was set to rdySpd3 during the hold, so every pulse starts at the same
				// speed.
				float effScale = MathHelper.Lerp(1, rdyScale2, m_duration - 2);
				float effAlpha = MathHelper.Lerp(0.9f, 0f, m_duration - 2);
				iconEffect.transform.scale = new Vector3(effScale, effScale, effScale);
				UI.Widget_SetColor(iconEffect.goId, 0, new Vector4(icoEffectColour.x, icoEffectColour.y, icoEffectColour.z, effAlpha));

				m_duration += m_spd;
				if (m_spd > rdyMin3) { m_spd -= rdyDecel3; }
				else { m_spd = rdyMin3; }
			}
			else if (m_duration >= 3)
			{
				// Jumping back to 1.12 skips the ring burst, so only the hold and the pulse
				// repeat.
				m_duration = 1.12f;
				m_spd = rdySpd3;
			}
		}
		else
		{
			// Entry: the icons turn from ∓unRdyRotation back to 0 with growing steps. Starting at
			// 0.001, m_duration goes 0.001, 0.032, 0.093, 0.184 and so on, and passes 1 on the
			// ninth tick.
			if (m_duration < 1)
			{
				float rotateAC = MathHelper.Lerp(-unRdyRotation, 0, m_duration);
				float rotate = MathHelper.Lerp(unRdyRotation, 0, m_duration);

				iconACW.transform.rotation = new Vector3(0, 0, rotateAC);
				iconCW.transform.rotation = new Vector3(0, 0, rotate);

				m_duration += m_spd;
				m_spd += rdyAccel;
			}
			if (m_duration >= 1)
			{
				IcoColour(icoReadyColour);
				iconACW.transform.rotation = new Vector3(0, 0, 0);
				iconCW.transform.rotation = new Vector3(0, 0, 0);

				m_duration = 0;
				m_spd = rdySpd2;
				// This sets prevState to ready, which moves later ticks into the loop branch above
				// with m_duration at 0.
				StateChange(States.ready);
			}
		}
	}

	//UNACTIVE
	public void UnActiveMe()
	{
		// Resets m_duration, so UnActive's rotation starts from 0 even when called from Wake.
		if (m_State != States.unactive)
		{
			StateChange(States.unactive);
			m_duration = 0;
			defColour();
			IcoColour(icoUnReadyColour);

			m_duration = 0;
			m_spd = unRdySpd;
			UI.SetAlpha(hotkey.goId, 0, 0.43137255f);
		}
	}
	void UnActive()
	{
		// This guard tests unready, not unactive. After the final StateChange(unactive),
		// m_duration stays at or above 1, so later ticks only repeat the end snap below.
		if (prevState == States.unready)
		{ return; }

		else
		{
			// The icons turn from 0 to ∓unRdyRotation. From 0.01 with +0.05 per tick, m_duration
			// goes 0.01, 0.07, 0.18, 0.34, 0.55, 0.81, 1.12, so it ends on the seventh tick.
			if (m_duration < 1)
			{
				float rotateAC = MathHelper.Lerp(0, -unRdyRotation, m_duration);
				float rotate = MathHelper.Lerp(0, unRdyRotation, m_duration);

				iconACW.transform.rotation = new Vector3(0, 0, rotateAC);
				iconCW.transform.rotation = new Vector3(0, 0, rotate);

				m_duration += m_spd;
				m_spd += unRdyAccel;
			}
			// Snaps to the exact end angles, since the last step usually overshoots 1.
			if (m_duration >= 1)
			{
				iconACW.transform.rotation = new Vector3(0, 0, -unRdyRotation);
				iconCW.transform.rotation = new Vector3(0, 0, unRdyRotation);

				m_spd = unRdySpd2;
				StateChange(States.unactive);
			}
		}
	}


	// UNREADY
	public void UnReadyMe()
	{
		// Not reachable from ready, so a ready icon is not sent back to unready.
		if (m_State != States.unready
			&& m_State != States.ready)
		{
			StateChange(States.unready);
			defColour();

			iconACW.transform.rotation = new Vector3(0, 0, -unRdyRotation);
			iconCW.transform.rotation = new Vector3(0, 0, unRdyRotation);

			IcoColour(icoUnReadyColour);

			m_duration = 0;
			m_spd = unRdySpd;
			UI.SetAlpha(hotkey.goId, 0, 0.43137255f);
		}
	}
	void UnReady()
	{
		if (prevState == States.unready)
		{ return; }
		else
		{
			if (m_duration < 1)
			{
				// The ring fades in over the first third of the phase while it shrinks from
				// unRdyScale2 to 0.
				float ringalpha = MathHelper.Lerp(0f, 0.85f, m_duration * 3);
				float scale = MathHelper.Lerp(unRdyScale2, 0f, m_duration);

				ring.transform.scale = new Vector3(scale, scale, scale);
				UI.Widget_SetColor(ring.goId, 0, new Vector4(ringUnReadyColour.x, ringUnReadyColour.y, ringUnReadyColour.z, ringalpha));

				m_duration += m_spd;
				// The step grows by 5% per tick from 0.01 until it reaches unRdyMax2, then holds
				// there.
				if (m_spd < unRdyMax2) { m_spd *= unRdyAccel2; }
				else { m_spd = unRdyMax2; }
			}
			if (m_duration >= 1)
			{
				UI.Widget_SetColor(ring.goId, 0, new Vector4(ringUnReadyColour.x, ringUnReadyColour.y, ringUnReadyColour.z, 0));
				ring.transform.scale = new Vector3(0, 0, 0);

				StateChange(States.unready);
				UI.SetAlpha(hotkey.goId, 0, 1);

				// ReadyMe sees m_State as unready, so it records unready as prevState, and Ready
				// plays its rotation entry.
				ReadyMe();
			}
		}
	}


	// WAKE
	public void WakeMe()
	{
		if (m_State != States.wake)
		{
			StateChange(States.wake);
			defColour();

			m_duration = 0;
			m_spd = wakeSpd;
			UI.SetAlpha(hotkey.goId, 0, 0.43137255f);
		}
	}
	void Wake()
	{
		// The end block below sets prevState to wake, but UnActiveMe then moves the state on, so
		// this return only matters if the chain is changed.
		if (prevState == States.wake)
		{ return; }

		else
		{
			if (m_duration < 1)
			{
				// The icons fade in from 0 to the unready alpha. At wakeSpd 0.1 this takes about
				// ten ticks.
				float alpha = MathHelper.Lerp(0f, icoUnReadyColour.w, m_duration);
				IcoColour(new Vector4(icoUnReadyColour.x, icoUnReadyColour.y, icoUnReadyColour.z, alpha));

				m_duration += m_spd;
			}
			else if (m_duration >= 1)
			{
				IcoColour(icoUnReadyColour);
				StateChange(States.wake);
				// Goes straight into UnActive's rotation, with prevState left as wake.
				UnActiveMe();
			}
		}
	}

	// SLEEP
	void Sleep()
	{
		// Runs only while m_State is sleep, so the check always passes. Each tick hides every part
		// and clears the aura fade, until a ...Me call changes state.
		if (m_State != States.wake)
		{
			IcoColour(icoUnReadyColour);
			UI.Widget_UpdateUniform(activeAura.goId, 0, "fadeAmount", 0);
			AllAlpha(0);
		}
	}

	// OTHER FUNCTIONS
	void AllAlpha(float a)
	{
		// Uses white with the given alpha. Both icons carry two widgets (index 0 and 1), and the
		// rest carry one.
		Vector4 colour = new Vector4(1f, 1f, 1f, a);
		UI.Widget_SetColor(iconACW.goId, 0, colour);
		UI.Widget_SetColor(iconACW.goId, 1, colour);
		UI.Widget_SetColor(iconCW.goId, 0, colour);
		UI.Widget_SetColor(iconCW.goId, 1, colour);
		UI.Widget_SetColor(iconCentre.goId, 0, colour);
		UI.Widget_SetColor(activeAura.goId, 0, colour);
		UI.Widget_SetColor(ring.goId, 0, colour);
		UI.Widget_SetColor(iconEffect.goId, 0, colour);
		UI.Widget_SetColor(hotkey.goId, 0, colour);
	}
	void IcoColour(Vector4 colour)
	{
		// Colours only the icon glyphs, leaving the ring, aura, effect and hotkey as they are.
		UI.Widget_SetColor(iconACW.goId, 0, colour);
		UI.Widget_SetColor(iconACW.goId, 1, colour);
		UI.Widget_SetColor(iconCW.goId, 0, colour);
		UI.Widget_SetColor(iconCW.goId, 1, colour);
		UI.Widget_SetColor(iconCentre.goId, 0, colour);
	}
	void defColour()
	{
		// Hides the overlay parts so that one state's leftover ring, aura or effect does not show
		// in the next.
		UI.Widget_SetColor(activeAura.goId, 0, new Vector4(1f, 1f, 1f, 0f));
		UI.Widget_SetColor(ring.goId, 0, new Vector4(1f, 1f, 1f, 0f));
		UI.Widget_SetColor(iconEffect.goId, 0, new Vector4(1f, 1f, 1f, 0f));
	}
	void StateChange(States state)
	{
		// Passing the current state makes prevState equal m_State, which is how each phase marks
		// its animation as done.
		prevState = m_State;
		m_State = state;
	}
	void ScaleUI()
	{
		// Multiplies each widget's scale and position by MainMenuYL.scale; for example, 0.5 moves
		// (200, 100) to (100, 50). Each call compounds, so it must run once.
		float squareScale = MainMenuYL.scale;

		UI.Widget_SetScale(iconACW.goId, 0, UI.Widget_GetScale(iconACW.goId, 0) * squareScale);
		UI.Widget_SetScale(iconACW.goId, 1, UI.Widget_GetScale(iconACW.goId, 1) * squareScale);
		UI.Widget_SetPosition(iconACW.goId, 0, new Vector2(UI.Widget_GetPosition(iconACW.goId, 0).x, UI.Widget_GetPosition(iconACW.goId, 0).y) * squareScale);
		UI.Widget_SetPosition(iconACW.goId, 1, new Vector2(UI.Widget_GetPosition(iconACW.goId, 1).x, UI.Widget_GetPosition(iconACW.goId, 1).y) * squareScale);

		UI.Widget_SetScale(iconCW.goId, 0, UI.Widget_GetScale(iconCW.goId, 0) * squareScale);
		UI.Widget_SetScale(iconCW.goId, 1, UI.Widget_GetScale(iconCW.goId, 1) * squareScale);
		UI.Widget_SetPosition(iconCW.goId, 0, new Vector2(UI.Widget_GetPosition(iconCW.goId, 0).x, UI.Widget_GetPosition(iconCW.goId, 0).y) * squareScale);
		UI.Widget_SetPosition(iconCW.goId, 1, new Vector2(UI.Widget_GetPosition(iconCW.goId, 1).x, UI.Widget_GetPosition(iconCW.goId, 1).y) * squareScale);

		UI.Widget_SetScale(iconCentre.goId, 0, UI.Widget_GetScale(iconCentre.goId, 0) * squareScale);
		UI.Widget_SetPosition(iconCentre.goId, 0, new Vector2(UI.Widget_GetPosition(iconCentre.goId, 0).x, UI.Widget_GetPosition(iconCentre.goId, 0).y) * squareScale);

		UI.Widget_SetScale(activeAura.goId, 0, UI.Widget_GetScale(activeAura.goId, 0) * squareScale);
		UI.Widget_SetPosition(activeAura.goId, 0, new Vector2(UI.Widget_GetPosition(activeAura.goId, 0).x, UI.Widget_GetPosition(activeAura.goId, 0).y) * squareScale);

		UI.Widget_SetScale(ring.goId, 0, UI.Widget_GetScale(ring.goId, 0) * squareScale);
		UI.Widget_SetPosition(ring.goId, 0, new Vector2(UI.Widget_GetPosition(ring.goId, 0).x, UI.Widget_GetPosition(ring.goId, 0).y) * squareScale);

		UI.Widget_SetScale(iconEffect.goId, 0, UI.Widget_GetScale(iconEffect.goId, 0) * squareScale);
		UI.Widget_SetPosition(iconEffect.goId, 0, new Vector2(UI.Widget_GetPosition(iconEffect.goId, 0).x, UI.Widget_GetPosition(iconEffect.goId, 0).y) * squareScale);

		UI.Widget_SetScale(hotkey.goId, 0, UI.Widget_GetScale(hotkey.goId, 0) * squareScale);
		UI.Widget_SetPosition(hotkey.goId, 0, new Vector2(UI.Widget_GetPosition(hotkey.goId, 0).x, UI.Widget_GetPosition(hotkey.goId, 0).y) * squareScale);
	}
}
