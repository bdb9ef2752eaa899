/*
 * Plays scripted dialogue lines one after another over enemies' dialogue widgets. Scenario methods
 * such as TutorialConvo find the speakers and queue lines through AddDialogue. Nothing shows until
 * StartScenario sets the playing state and the static StopAll flag. Update then takes one line at
 * a time from the queue, shows it on the speaker's widget for its Duration, hides it for its
 * Delay, and releases the widget before the next line.
 */
using System.Collections;
using System.Collections.Generic;

public class DialogueManager: Template
{
	/// <summary>
	/// A non-generic queue; entries come only from AddDialogue and are cast back to DialogueStruct
	/// when dequeued.
	/// </summary>
	readonly Queue _que = new Queue();


	private bool _playingState = false;
	private float _currentDuration = 0f;
	private DialogueStruct _currentDs = null;

	/// <summary>
	/// Static flags, shared across the class and reset on Start.
	/// </summary>
	static public bool StopAll = false;
	static public bool HideAll = false;

	readonly Vector3 _positionAppend = new Vector3(-0.03f, 0.095f, 0f); // camera monogame to scriptengine


	public DialogueManager(uint e) : base(e)
    {

    }

    public override void Start()
    {
		_currentDuration = 0f;
		_currentDs = null;
		_playingState = false;
		_que.Clear();
		StopAll = false;
		HideAll = false;
    }

    public override void Update()
    {
	
		// This runs on every idle frame, so StopAll is forced back to false whenever the queue and
		// the current line are both empty.
		if (!_playingState || (_currentDs == null && _que.Count == 0)) {
			StopScenario();
			return;
		}

		if (_currentDs == null) {
				_currentDs = (DialogueStruct)_que.Dequeue();
				// Starting a line claims the speaker's dialogue widget, shows it, plays the
				// optional one-shot sound and restarts the line timer.
				_currentDs.Tag.enemy.dialogue.AssumeControl();
				_currentDs.Tag.enemy.dialogue.transform.isActive = true;

				// sfx check
				if (_currentDs.Sfx != null)
				{
					Audio.Play1Shot(_currentDs.Sfx);
				}

				_currentDuration = 0f;
		}

		// A line with Duration 4 and Delay 1 shows text from 0 to 4 seconds and stays hidden from
		// 4 to 5. It is released on the first frame at or past 5; that frame adds no time, and the
		// next line starts on the following Update.
		if (_currentDuration >= _currentDs.Duration + _currentDs.Delay)
		{
			//hide and end
			_currentDs.Tag.enemy.dialogue.transform.isActive = false;
			_currentDs.Tag.enemy.dialogue.BeingControlled = false;
			_currentDs = null;
			return;
		}

		if (_currentDuration >= _currentDs.Duration)
		{
			//add delay here
			_currentDs.Tag.enemy.dialogue.transform.isActive = false;
			_currentDuration += Time.deltaTime;
		} else
		{
			uint UI_id = _currentDs.Tag.enemy.dialogue.goId;
			_currentDs.Tag.enemy.dialogue.transform.position = UI.ScreenPosFromEntity(UI_id) + _positionAppend;
			// size
			int size = _currentDs.Context.Length + _currentDs.Tag.enemy.mName.Length + 3;
			UI.Widget_SetScale(UI_id, 0, new Vector2(200 + (size * 25), 40));
			//speaker
			UI.Widget_UpdateText(UI_id, 1, _currentDs.Tag.enemy.mName+" : ");
			//context
			UI.Widget_UpdateText(UI_id, 2, _currentDs.Context);
			// Widget children 1 and 2 hold speaker and text; 3 and 4 are blanked.
			UI.Widget_UpdateText(UI_id, 3, "");
			UI.Widget_UpdateText(UI_id, 4, "");
			_currentDuration += Time.deltaTime;
		}
    }


	/// <summary>
	/// default struct way :)
	/// </summary>
	public void AddDialogue(DialogueStruct ds)
	{
		_que.Enqueue(ds);
	}

	/// <summary>
	/// AddDialogue based on parameters
	/// </summary>
	public void AddDialogue(Scripted_EnemyTag tag, string context, float duration, float delay =0, string sfx =null)
    {
		_que.Enqueue(new DialogueStruct(tag, context, duration, delay, sfx));
    }


	/// <summary>
	/// clear data
	/// </summary>
	public void Clear()
	{
		_que.Clear();
		// Releases control of the current speaker's widget before dropping the line.
		if (_currentDs != null)
        {
			_currentDs.Tag.enemy.dialogue.BeingControlled=false;
        }
		_currentDs = null;
	}

	/// <summary>
	/// set up the flow of dialogue
	/// </summary>
	public void SetUpScenario(ScriptedEvent se)
	{
		// Only queues lines, and StartScenario is still needed to play them; other events queue
		// nothing.
		switch (se) { 
			case ScriptedEvent.Event1:
				TutorialConvo();
				break;

			case ScriptedEvent.Event2:
				TutorialEndConvo();
				break;
		}
	}
	public void StartScenario()
	{
		_playingState = true;
		StopAll = true;

	}

	public void StopScenario()
	{
		// Leaves the queue and the current line in place, so StartScenario resumes where play
		// stopped; StopAndClear also empties them.
		_playingState = false;
		StopAll = false;
	}

	public void StopAndClear()
	{
		StopScenario();
		Clear();
	}


	void ExampleScenario()
	{
	}

	// dialogue events list

	public void TutorialConvo()
	{
		List<GameObject> ls = GOList.GetAllGameObjectWithComponent<Scripted_EnemyTag>();
		Scripted_EnemyTag firstDeadWorker = null, runawayWorker = null;

		// If several objects carry the same tag, the last one scanned wins.
		foreach (GameObject GO in ls)
		{
			string tag = GO.GetComponent<Scripted_EnemyTag>().mScriptedTag;
			if (tag == "FirstDeadWorker")
			{
				firstDeadWorker = GO.GetComponent<Scripted_EnemyTag>();
				continue;
			}
			else if (tag == "RunawayWorker")
			{
				runawayWorker = GO.GetComponent<Scripted_EnemyTag>();
				continue;
			}
		}
		Debug.Log("******FOUND MY ENEMIES"+ firstDeadWorker+", "+runawayWorker);

		// Queues nothing unless both speakers were found.
		if (firstDeadWorker == null || runawayWorker == null) return;

		//hard coded time block
		AddDialogue(runawayWorker, "This hotel gives me the spooks, " + firstDeadWorker.GetComponent<Component_Enemy>().mName + "...", 4f,1f);
		AddDialogue(firstDeadWorker, "Feels more like a crypt to me.", 4f, 0.5f);
		AddDialogue(firstDeadWorker, "What a mess...", 4f, 1f);
		AddDialogue(runawayWorker, "Seems like someone used to live here...", 3f, 0.5f);
		AddDialogue(runawayWorker, "And I heard the ghost of the past owner still haunts the place today!", 4f, 0.5f);
		AddDialogue(firstDeadWorker, "Their just rumours, " + runawayWorker.GetComponent<Component_Enemy>().mName + ".", 3f, 0.5f);
		AddDialogue(firstDeadWorker, "Just like the Unkindled. They simply don't exist.", 6f, 1.5f);
		AddDialogue(runawayWorker, "I...", 1f, 0.2f);
		AddDialogue(runawayWorker, "...I guess so. Just can't seem to shake off my uneasiness.", 4.5f, 0f);
		AddDialogue(firstDeadWorker, "Alright, that's enough chatter. ", 3f, 2f);
		AddDialogue(runawayWorker, "*sighs*", 1f, 2f);
		AddDialogue(runawayWorker, "May the Lanterns protect us all.", 4f, 2f);
	}

	public void TutorialEndConvo()
	{
		List<GameObject> ls = GOList.GetAllGameObjectWithComponent<Scripted_EnemyTag>();
		Scripted_EnemyTag topWorker = null, bottomWorker = null, grandPriest = null;

		foreach (GameObject GO in ls)
		{
			string tag = GO.GetComponent<Scripted_EnemyTag>().mScriptedTag;
			if (tag == "TopAggroWorker")
			{
				topWorker = GO.GetComponent<Scripted_EnemyTag>();
				continue;
			}
			else if (tag == "BottomAggroWorker")
			{
				bottomWorker = GO.GetComponent<Scripted_EnemyTag>();
				continue;
			}
			else if (tag == "GrandPriest")
			{
				grandPriest = GO.GetComponent<Scripted_EnemyTag>();
				continue;
			}
		}

		// All three speakers must be found, or no line is queued.
		if (topWorker == null || bottomWorker == null || grandPriest == null) return;

		//hard coded time block
		AddDialogue(topWorker, "T-t-the screams came from there, Oh Great Lantern " + grandPriest.GetComponent<Component_Enemy>().mName + "!", 4f, 0.5f);
		AddDialogue(grandPriest, "Fear not, my children.", 4f, 0f);
		AddDialogue(grandPriest, "While I am alive...", 3f, 0.2f);
		AddDialogue(grandPriest, "The Unkindled will burn from the power of this hat I wear.", 5.5f, 0.5f);
		AddDialogue(bottomWorker, "I-is there any way to destroy the Unkindled??", 4.5f, 0.5f);
		AddDialogue(grandPriest, "Shine a light upon it...", 3.5f, 0.5f);
		AddDialogue(grandPriest, "...then kick it while it is weak.", 4.5f, 0.7f);
		AddDialogue(bottomWorker, "T-t-thank you, Oh Great Bright One!", 4f, 0f);
		AddDialogue(topWorker, "I feel... enlightened! Empowered!", 4f, 0.5f);
		AddDialogue(grandPriest, "May the Lanterns light up the night.", 4.5f, 1f);
		AddDialogue(topWorker, "Y-you too, sir!", 2f, 1f);
		AddDialogue(bottomWorker, "We have nothing to fear, right, " + topWorker.GetComponent<Component_Enemy>().mName + "?", 4f, 0.5f);
		AddDialogue(topWorker, "Yeah!", 2f, 1f);
	}

	public void TutorialWorkerCheerConvo()
	{
		List<GameObject> ls = GOList.GetAllGameObjectWithComponent<Scripted_EnemyTag>();
		Scripted_EnemyTag topWorker = null, bottomWorker = null;

		foreach (GameObject GO in ls)
		{
			string tag = GO.GetComponent<Scripted_EnemyTag>().mScriptedTag;
			if (tag == "TopAggroWorker")
			{
				topWorker = GO.GetComponent<Scripted_EnemyTag>();
				continue;
			}
			else if (tag == "BottomAggroWorker")
			{
				bottomWorker = GO.GetComponent<Scripted_EnemyTag>();
				continue;
			}
		}

		if (topWorker == null || bottomWorker == null) return;

		//hard coded time block

		AddDialogue(topWorker, "Y-you too, sir!", 2f, 1f);
		AddDialogue(bottomWorker, "We have nothing to fear, right," + topWorker.GetComponent<Component_Enemy>().mName + "?", 4f, 0.5f);
		AddDialogue(topWorker, "Yeah!", 2f, 1f);
	}

	public void FinalLevelIntroConvo()
	{
		Enemy_Manager em = GOList.GetGameObjectWithComponent<Enemy_Manager>().GetComponent<Enemy_Manager>();
		// Finds the speaker through Enemy_Manager's tag lookup instead of scanning tags.
		Scripted_EnemyTag gp = em.FindTaggedEnemy("GrandPriest").gameObject.GetComponent<Scripted_EnemyTag>();
		AddDialogue(gp, "It is here.", 3f, 0.5f);
		AddDialogue(gp, "For the sake of humanity...", 4f,0.5f);
		AddDialogue(gp, "Fight, and protect me!", 6f, 0);
	}
	public void FinalLevelEndConvo(Component_Enemy enemy)
	{
		// The speaker is the tag component on the given enemy's own object.
		Scripted_EnemyTag e = enemy.gameObject.GetComponent<Scripted_EnemyTag>();
		AddDialogue(e, "This... cannot be...", 5f, 0.5f);
		AddDialogue(e, "The Lanterns have forsaken us...", 6f, 0.5f);
		AddDialogue(e, "All hope... is lost...", 7f, 0f);
	}
}
