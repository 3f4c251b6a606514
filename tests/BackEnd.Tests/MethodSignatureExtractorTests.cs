/*
 * Parses a class held in a string with MethodSignatureExtractor and checks what it reads. Methods
 * come back in source order, Clear has a void return, and Find returns a List of Customer that
 * counts as a collection. The keywords int and string come back as Int32 and String, and count is
 * flagged as an out parameter.
 */
using System.Linq;
using AlleNor.TextMerge.CSharpParsers;
using Xunit;

namespace BackEnd.Tests
{
	public class MethodSignatureExtractorTests
	{
		[Fact]
		public void Class_text_gives_method_signatures_with_void_list_and_out_types()
		{
			var signatures = new MethodSignatureExtractor("public class Shop {\n public void Clear() { }\n"
				+ " public System.Collections.Generic.List<Customer> Find(out int count, string name) { count = 0; return null; }\n}").GetMethodSignatures(FilterTypes.All);

			Assert.Equal(new[] { "Clear", "Find" }, signatures.Select(s => s.Name));
			Assert.True(signatures[0].ReturnType.IsVoid);
			var list = signatures[1].ReturnType;
			Assert.True(list.IsCollection);
			Assert.Equal("System.Collections.Generic.List<Customer>", list.GetFullTypeName());
			Assert.Equal("Customer", list.ItemTypeName);
			var count = signatures[1].InputParameters[0];
			Assert.Equal(new object[] { "count", "Int32", true, "name", "String" }, new object[] { count.Name, count.TypeName, count.IsOutput, signatures[1].InputParameters[1].Name, signatures[1].InputParameters[1].TypeName });
		}
	}
}
