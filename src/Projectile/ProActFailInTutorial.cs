/*
 * When an avatar is hit during the level's tutorial part, reports a failure for the current phase;
 * the base hit function is not called.
 */
using UnityEngine;

namespace Projectile
{
public class ProActFailInTutorial : ProActOnHit {
	public override void HitAvatarFunction(BasicAvatar targetAva, Vector3 hitPos){
		//额外在教程关卡中执行教程失败函数
		if (MainLevelScene.Instance.GamePart == MainLevelScene.PartOfGame.InTutorial) {
			TutorialManager.TutorialMngIns.PlayerFailInThisPhase ();
		}
	}
}
}
