using System;
using Game3;

namespace PeltaRa
{
	/// <summary>
	/// The main class.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{ new CCanvas().Run(); }
	}
}
