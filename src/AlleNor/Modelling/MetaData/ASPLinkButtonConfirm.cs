/*
 * A link button that asks for confirmation before it posts back; commandName must be non-null,
 * since it is upper-cased for the prompt.
 */
using System;
using System.Text;

namespace AlleNor.Modelling.MetaData
{
	public class ASPLinkButtonConfirm:ASPLinkButton
	{
		public ASPLinkButtonConfirm(string fieldName, string action, string commandName, string text, bool causeValidation) : base(fieldName, action, commandName, text, causeValidation)
		{
			// With commandName Delete this yields return confirm('DELETE item?'); so cancelling
			// the dialog stops the click.
			this.OnClientClick = new StringBuilder(50).Append("return confirm('").Append(commandName.ToUpper()).Append(" item?');").ToString();
		}
	}
}
