/*
 * Pairs a name string with a signed byte code.
 */
namespace model
{
	public sealed class NamedCode
	{
		public string Name;

		public sbyte Code;

		public NamedCode(string name, sbyte code)
		{
			this.Name = name;
			this.Code = code;
		}
	}
}
