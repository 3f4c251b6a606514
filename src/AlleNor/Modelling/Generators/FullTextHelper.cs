/*
 * Holds one public static string that lists entries separated by CR LF pairs: common English
 * words, the digits 0 to 9, a dollar sign and the letters A to Z, with a lone space after the last
 * separator.
 */
namespace AlleNor.Modelling.Generators
{
	public static class FullTextHelper
	{
		/// <summary>
		/// The field is not readonly, so an assignment anywhere changes the list for every reader.
		/// Splitting it on CR LF yields one entry per word plus a final entry holding a single
		/// space.
		/// </summary>
		public static string NoiseWords =
			"about\r\n1\r\nafter\r\n2\r\nall\r\nalso\r\n3\r\nan\r\n4\r\nand\r\n5\r\nanother" +
			"\r\n6\r\nany\r\n7\r\nare\r\n8\r\nas\r\n9\r\nat\r\n0\r\nbe\r\n$\r\nbecause\r\nbeen" +
			"\r\nbefore\r\nbeing\r\nbetween\r\nboth\r\nbut\r\nby\r\ncame\r\ncan\r\ncome\r\ncould" +
			"\r\ndid\r\ndo\r\ndoes\r\neach\r\nelse\r\nfor\r\nfrom\r\nget\r\ngot\r\nhas\r\nhad\r\nhe" +
			"\r\nhave\r\nher\r\nhere\r\nhim\r\nhimself\r\nhis\r\nhow\r\nif\r\nin\r\ninto\r\nis\r\nit" +
			"\r\nits\r\njust\r\nlike\r\nmake\r\nmany\r\nme\r\nmight\r\nmore\r\nmost\r\nmuch\r\nmust" +
			"\r\nmy\r\nnever\r\nno\r\nnow\r\nof\r\non\r\nonly\r\nor\r\nother\r\nour\r\nout\r\nover" +
			"\r\nre\r\nsaid\r\nsame\r\nsee\r\nshould\r\nsince\r\nso\r\nsome\r\nstill\r\nsuch\r\ntake" +
			"\r\nthan\r\nthat\r\nthe\r\ntheir\r\nthem\r\nthen\r\nthere\r\nthese\r\nthey\r\nthis\r\nthose" +
			"\r\nthrough\r\nto\r\ntoo\r\nunder\r\nup\r\nuse\r\nvery\r\nwant\r\nwas\r\nway\r\nwe\r\nwell" +
			"\r\nwere\r\nwhat\r\nwhen\r\nwhere\r\nwhich\r\nwhile\r\nwho\r\nwill\r\nwith\r\nwould" +
			"\r\nyou\r\nyour\r\nA\r\nB\r\nC\r\nD\r\nE\r\nF\r\nG\r\nH\r\nI\r\nJ\r\nK\r\nL\r\nM\r\nN" +
			"\r\nO\r\nP\r\nQ\r\nR\r\nS\r\nT\r\nU\r\nV\r\nW\r\nX\r\nY\r\nZ\r\n ";
	}
}
