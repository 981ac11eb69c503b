using System;
using System.Globalization;
using Devart.Data.Oracle.Entity;

namespace Examples
{
	internal static class OracleEntity
	{
		/// <summary>
		/// ctx PROCEDURE ARG... prints the CTX_DDL call. An argument is written by its form:
		/// NULL, true/false, a whole number, else a string.
		/// </summary>
		public static void Ctx(string[] args)
		{
			CtxDdlBuilder builder = new CtxDdlBuilder(args[0]);
			for (int i = 1; i < args.Length; i++)
			{
				bool flag;
				int number;
				if (args[i] == "NULL")
					builder.AddNullableIntArgument(null);
				else if (bool.TryParse(args[i], out flag))
					builder.AddBooleanArgument(flag);
				else if (int.TryParse(args[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
					builder.AddIntArgument(number);
				else
					builder.AddStringArgument(args[i]);
			}
			Console.WriteLine(builder);
		}
	}
}
