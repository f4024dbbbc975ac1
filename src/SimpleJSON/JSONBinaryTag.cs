/*
 * Byte tags with fixed values 1 to 7, one for each stored value kind.
 */
namespace SimpleJSON {

	public enum JSONBinaryTag {
		Array = 1,
		Class = 2,
		Value = 3,
		IntValue = 4,
		DoubleValue = 5,
		BoolValue = 6,
		FloatValue = 7,
	}
}
