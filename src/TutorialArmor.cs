using UnityEngine;

//新手教程机甲

public class TutorialArmor : BasicArmor
{
}
