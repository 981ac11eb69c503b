using System;
using System.Globalization;
using Devart.Common;
using Devart.Data.Linq.DebuggerVisualizer;
using Microsoft.VisualStudio.DebuggerVisualizers;

namespace Examples
{
	internal static class LinqDebuggerVisualizer
	{
		/// <summary>
		/// token WORD... prints the code of each keyword or symbol, in any case.
		/// </summary>
		public static void Token(string[] args)
		{
			foreach (string text in args)
			{
				object code = SqlTokens.KeywordMap[text] ?? SqlTokens.SymbolMap[text];
				Console.WriteLine("{0}\t{1}", text, code == null ? "not a token" : ((int)code).ToString(CultureInfo.InvariantCulture));
			}
		}

		/// <summary>
		/// span VALUE VALUESTART VALUEEND CONTENTEND START END [SPANSTART SPANEND] prints the
		/// token's start, end and length.
		/// </summary>
		public static void Span(string[] args)
		{
			int[] n = new int[args.Length - 1];
			for (int i = 1; i < args.Length; i++)
				n[i - 1] = int.Parse(args[i], CultureInfo.InvariantCulture);
			Token token = n.Length > 5
				? new SpannedToken(TokenKind.Kind1, args[0], n[0], n[1], n[2], n[3], n[4], n[5], n[6])
				: new Token(TokenKind.Kind1, args[0], n[0], n[1], n[2], n[3], n[4]);
			Console.WriteLine("start {0} end {1} length {2} value length {3}", token.Start, token.End, token.Length, token.ValueLength);
		}

		/// <summary>
		/// visualize QUERY shows the query text in the visualizer dialog; visualize --error
		/// MESSAGE shows it for an exception object.
		/// </summary>
		public static void Visualize(string[] args)
		{
			object target = args[0] == "--error" ? (object)new InvalidOperationException(args[1]) : args[0];
			new VisualizerDevelopmentHost(target, typeof(QueryTextVisualizer)).ShowVisualizer();
		}
	}
}
