/*
 * Builds a skill property's text by replacing each '#' in the template label with param.
 */
using System;
using System.Runtime.CompilerServices;
using Auth;
using Library;
using screen;

namespace player
{
	public sealed class SkillPro
	{
		/// <summary>
		/// The result is cached on the first call, so later changes to param are not shown. Codes
		/// 62, 64 and 70 show param divided by 1000 (1500 becomes 1.5); all other codes show the
		/// raw integer.
		/// </summary>
		public string GetDescription()
		{
			if (this.description == null)
			{
				if (Convert.ToInt32(this.Template.Code) != 62 && Convert.ToInt32(this.Template.Code) != 64 && Convert.ToInt32(this.Template.Code) != 70)
				{
					this.description = NinjaUtil.ReplaceAll(Convert.ToString(this.Template.Label), "#", Convert.ToString(this.param));
				}
				else
				{
					float num = (float)this.param / 1000f;
					this.description = NinjaUtil.ReplaceAll(Convert.ToString(this.Template.Label), "#", num.ToString());
				}
			}
			return this.description;
		}

		public int param;

		public Auth.NamedValue Template;

		private string description;
	}
}
