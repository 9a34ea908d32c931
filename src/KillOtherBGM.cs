/// <summary>
/// 他のBGMを止める。音は鳴らないので何もしない。
/// </summary>
public class KillOtherBGM
{
	public void Start() {
	}
}
