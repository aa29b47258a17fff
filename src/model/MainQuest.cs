/*
 * A main quest entry whose constructor wraps the title and the detail to 155-pixel lines in two
 * Tahoma fonts and keeps the step, step texts, requirements and count as given.
 */
using System;
using Library;

namespace model
{
	
	
	public sealed class MainQuest
	{
		public MainQuest(short id, sbyte step, System.String title, System.String detail, System.String[] steps, short[] require, short numHas)
		{
			this.nvStep = step;
			this.currNV = mFont.Tahoma7BWhite.WrapToArray(title, 155);
			this.DetailLines = mFont.Tahoma7.WrapToArray(detail, 155);
			this.nvSteps = steps;
			this.require = require;
			this.numHas = numHas;
		}
		
		public int nvStep;
		
		public short[] require;
		
		public string[] currNV;
		
		public string[] DetailLines;
		
		public string[] nvSteps;
		
		public short numHas;
	}
}
