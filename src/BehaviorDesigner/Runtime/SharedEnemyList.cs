using System.Collections.Generic;

namespace BehaviorDesigner.Runtime
{
    //BT共享变量：敌人列表（如召唤出的部件）
    public class SharedEnemyList : SharedVariable<List<Enemy>>
    {
    }
}
