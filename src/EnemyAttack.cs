/// <summary>
/// 防衛側の近接攻撃。届く距離の一番近い敵へダメージを与える。
/// </summary>
public class EnemyAttack : UnitAttack
{
}
