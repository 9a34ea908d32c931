/// <summary>
/// 敵の策（GvGGameScene.EnemySakuList の型のみ）。
/// </summary>
public class EnemySaku
{
}
