using UnityEngine;
using System.Collections.Generic;

public class IngameMessageManager : MonoBehaviour 
{
	public static IngameMessageManager Instance;
	
	public UIPanel MessageContainer;
	public UILabel MessageLabel;
	
	private float ActiveMessageDisplayTime = 0.0f;
	private float ActiveMessageFadeTime = 0.0f;
	
	private float FadeInOutTime = 0.0f;
	
	private bool IsMessageVisible = false;
	
	// Message
	private List<QueuedIngameMessageStorage> MessageQueue = new List<QueuedIngameMessageStorage>();
	
	private void Awake()
	{
		Instance = (Instance == null) ? this : Instance;
		
		// The panel starts hidden with no text until the first ShowMessage.
		MessageContainer.alpha = 0.0f;
		MessageLabel.text = string.Empty;
	}
	
	public void ShowMessage(string Message, float TimeUntilFade = 5.0f, float TimeOfFadeInOut = 1.0f, bool ForceShow = false)
	{
		// If a message is already visible, add this new message to the queue.
		if(IsMessageVisible && !ForceShow)
		{
			// Check if this message is already queued.
			for(int Iter = 0; Iter < MessageQueue.Count; Iter++)
			{
				// Only queued messages are compared; a message equal to the one on screen still
				// gets queued.
				if(MessageQueue[Iter].Message == Message)
				{
					// Abort! We don't want to queue the same message twice.
					return;
				}
			}
			
			// Add element to queue.
			MessageQueue.Add(new QueuedIngameMessageStorage(Message, TimeUntilFade, TimeOfFadeInOut));
		} else 
		{
			SoundManager.Instance.PlaySound(SoundManager.SoundList.NotificationBeep);

			// No messages are visible or queued, we can show this message to the player.
			if(TimeOfFadeInOut > 0.0f)
			{
				// With no fade time, the alpha is left as is and Update sets it straight to 1.
				MessageContainer.alpha = 0.0f;
			}
			
			MessageLabel.text = Message;
			ActiveMessageFadeTime = TimeUntilFade;
			ActiveMessageDisplayTime = 0.0f;
			FadeInOutTime = TimeOfFadeInOut;
			// With the defaults of 5 and 1: fade in over 0–1 s, full until 5 s, fade out over 5–6
			// s, next queued message at 6 s.
			IsMessageVisible = true;

			// Pause tutorial!
			PoliceMissionManager.Instance.PauseTutorial();
		}
	}
	
	private void ShowNextQueuedMessage()
	{
		if(MessageQueue.Count > 0)
		{
			QueuedIngameMessageStorage SelfMessage = MessageQueue[0];
			ShowMessage(SelfMessage.Message, SelfMessage.TimeUntilFade, SelfMessage.TimeOfFadeInOut);
			MessageQueue.RemoveAt(0);
		}
		else
		{
			// The tutorial resumes only when the queue is empty. Each message shown pauses it
			// again.
			PoliceMissionManager.Instance.ResumeTutorial();
		}
	}
	
	private void Update()
	{
		// Leaving gameplay hides the message and keeps the queue and timer. On return the timer
		// continues and the message fades back in.
		if(!ScreenManager.Instance.IsIngame() || ActiveMessageDisplayTime >= (ActiveMessageFadeTime + FadeInOutTime))
		{
			if(IsMessageVisible == true)
			{
				IsMessageVisible = false;
				MessageContainer.alpha = 0.0f;
			}
			
			return;
		}

		ActiveMessageDisplayTime += Time.deltaTime;

		// Hide message.
		if(ActiveMessageDisplayTime >= ActiveMessageFadeTime && MessageContainer.alpha > 0)
		{
			if(FadeInOutTime <= 0.0f)
			{
				MessageContainer.alpha = 0.0f;
			} else
			{
				MessageContainer.alpha -= (Time.deltaTime / FadeInOutTime);
			}

		// Popup message.
		} else if(MessageContainer.alpha < 1)
		{
			if(FadeInOutTime <= 0.0f)
			{
				MessageContainer.alpha = 1.0f;
			} else
			{
				MessageContainer.alpha += (Time.deltaTime / FadeInOutTime);
			}
		}

		// Display next queued message, if any.
		if(ActiveMessageDisplayTime >= (ActiveMessageFadeTime + FadeInOutTime))
		{
			// This has to be false before dequeuing. Otherwise ShowMessage would find the queue
			// head as a duplicate and drop it.
			IsMessageVisible = false;
			MessageContainer.alpha = 0.0f;
			ShowNextQueuedMessage();
		}
	}
}
