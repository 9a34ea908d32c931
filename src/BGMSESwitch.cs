/// <summary>
/// BGM・効果音の音量設定。音は鳴らないので何もしない。
/// </summary>
public class BGMSESwitch
{
	public void StopSEVolume() {
	}

	public void StopKassenBGMVolume() {
	}
}
