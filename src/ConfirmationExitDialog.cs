/*
 * Draws a centred exit-confirmation dialog with yes and no image buttons using Unity's
 * immediate-mode GUI, and reports each click through its own event. The constructor loads the art
 * and fixes the dialog rectangle once from the screen size at that moment. Show and Hide only flip
 * isShown, so the owner must also call OnGUI on every GUI pass for the dialog to appear.
 */
using UnityEngine;

public class ConfirmationExitDialog
{
	#region Actions
	
	public event OnClickEvent Exit_Button_Yes_OnClick;
	public event OnClickEvent Exit_Button_No_OnClick;
	
	#endregion
	
	public delegate void OnClickEvent ();
	
	private GUISkin button_yes;
	private GUISkin button_no;
	
	private Texture2D dialog;
	
	public bool isShown;
	
	private Rect rect;
	
	public ConfirmationExitDialog ()
	{
		dialog = (Texture2D)Resources.Load ("Dialogs/Dialog_Exit", typeof(Texture2D));
		button_yes = (GUISkin)Resources.Load ("GUISkins/Game Play/Button_Yes", typeof(GUISkin));
		button_no = (GUISkin)Resources.Load ("GUISkins/Game Play/Button_No", typeof(GUISkin));
		
		// Centres the scaled dialog: if Utils.getX(dialog.width) returns 600 on a 1280-wide
		// screen, x = 640 - 300 = 340. The rectangle is not recomputed after a resolution change.
		rect = new Rect (Screen.width / 2 - Utils.getX (dialog.width) / 2, Screen.height / 2 - Utils.getY (dialog.height) / 2, Utils.getX (dialog.width), Utils.getY (dialog.height));
	}
	
	public void Show ()
	{
		isShown = true;
	}
	
	public void Hide ()
	{
		isShown = false;
	}
	
	public void OnGUI ()
	{
		GUI.depth = 1;
		if (isShown) {
			GUI.DrawTexture (rect, dialog);
			
			GUI.skin = button_yes;
			if (GUI.Button (new Rect (Utils.getX (240), Utils.getY (300), Utils.getX (button_yes.button.active.background.width), Utils.getY (button_yes.button.active.background.height)), string.Empty)) {
				// Both events are raised without a null check, so a handler must be subscribed
				// before the dialog can be clicked.
				Exit_Button_Yes_OnClick ();
			}
			
			GUI.skin = button_no;
			if (GUI.Button (new Rect (Utils.getX (430), Utils.getY (300), Utils.getX (button_yes.button.active.background.width), Utils.getY (button_yes.button.active.background.height)), string.Empty)) {
				Exit_Button_No_OnClick ();
			}
		}
	}
}
