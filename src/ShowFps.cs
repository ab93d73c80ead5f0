/*
 * Sets the target frame rate to 150 and draws an FPS label from each frame's delta time.
 */
using UnityEngine;

public class ShowFps : MonoBehaviour
{
	public int FramesNum = 0;
	public float TimePassed = 0;
	public float fps;
	void Awake()
    {
		Application.targetFrameRate = 150;
	}

	void Start()
	{

	}

	void Update()
	{
		fps = 1 / Time.deltaTime;
	}

	void OnGUI()
	{
		GUI.Label(new Rect(100, 200, 100, 200), "FPS: " + fps.ToString());
	}
}
