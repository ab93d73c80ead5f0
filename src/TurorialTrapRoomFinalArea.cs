using UnityEngine;

public class TurorialTrapRoomFinalArea : MonoBehaviour
{
	// Start is called before the first frame update
	void Start()
	{
		
	}

	// Update is called once per frame
	void Update()
	{
		
	}
	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.layer == 10)
		{
			if (MainLevelScene.Instance.GamePart != MainLevelScene.PartOfGame.InTutorial)
			{
				return;
			}
			// Reaching this area counts only in the Combat03 phase; entries in other phases do
			// nothing.
			if (TutorialManager.TutorialMngIns.TutorialPhase == TutorialManager.PhaseOfTutorial.Combat03 )
			{
                // Entries whose MyPlayer is null are ignored; only they are rejected, not other
                // avatars.
                if (other.gameObject.GetComponent<AvaSelfCollDetecter>().MyPlayer == null)
                {
                    return;
                }
                TutorialManager.TutorialMngIns.OnPlayerReachFinalInTrapRoom();
			}
		}
	}
}
