/*
 * Base for objects that keep int and bool fields XOR-masked with keys drawn per instance. For
 * example, with key 3 the value 5 is stored as 6, and Mask(6) gives 5 again.
 */
using System;
using System.Reflection;

/*
 * メモリ上の値をマスクして持つ基底クラス
 * Mask を2回かけると元の値に戻る (インスタンスごとの乱数キーとの XOR)
 */
public class SecureValue {
	private static Random random = new Random();

	private int intKey;
	private bool boolKey;

	public SecureValue() {
		intKey = random.Next(int.MinValue, int.MaxValue);
		boolKey = random.Next(2) == 1;

		// 未設定のフィールドも 0 / false として読めるよう、マスク済みの既定値を入れておく
		foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
			if (field.FieldType == typeof(int)) {
				field.SetValue(this, Mask(0));
			} else if (field.FieldType == typeof(bool)) {
				field.SetValue(this, Mask(false));
			}
		}
	}

	protected int Mask(int value) {
		return value ^ intKey;
	}

	protected bool Mask(bool value) {
		return value ^ boolKey;
	}
}
