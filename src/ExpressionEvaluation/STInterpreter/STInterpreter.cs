/*
 * Interprets structured-text source. Start runs two phases and logs any exception to the debug
 * list instead of throwing it. CreateFunctionBlocks reads the source word by word. It archives
 * each word into per-line word lists keyed by line number. For each function-block keyword it
 * builds an STFunctionBlock named by the next identifier, which then parses its own declaration
 * from the same extractor. LaunchMain finds the block named "PRG" and reads instruction lines
 * starting from that block's first instruction address.
 */
using ZalmeMex.Monitoring;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ZalmeMex.ExpressionEvaluation.STInterpreter
{
	public class STInterpreter
	{
		public readonly CompasGlobals CompasMonitoringGlobals;

		private readonly string _inputString;

		private readonly List<STFunctionBlock> _listOfFunctionBlocks;

		/// <summary>
		/// Keys are source line numbers, and _instructionPointer indexes this same map.
		/// </summary>
		public Dictionary<uint, STInstructionLine> DicoParsedTextLines;

		public List<string> CurrentTextLine;

		public uint CurrentLineNumber;

		private uint _instructionPointer;

		/// <summary>
		/// The first block named "PRG" wins, and null is returned when there is none.
		/// </summary>
		private STFunctionBlock GetMainFunctionBlock()
		{
			foreach (STFunctionBlock listOfFunctionBlock in _listOfFunctionBlocks)
			{
				if (listOfFunctionBlock.Name == "PRG")
				{
					return listOfFunctionBlock;
				}
			}
			return null;
		}

		public STInterpreter(CompasGlobals compasMonitoringGlobals, string inputString)
		{
			_listOfFunctionBlocks = new List<STFunctionBlock>();
			DicoParsedTextLines = new Dictionary<uint, STInstructionLine>();
			CurrentTextLine = new List<string>();
			CompasMonitoringGlobals = compasMonitoringGlobals;
			_inputString = inputString;
			CurrentLineNumber = 1u;
		}

		public void Start()
		{
			try
			{
				CreateFunctionBlocks();
				LaunchMain();
			}
			catch (Exception e)
			{
				// Errors are logged rather than rethrown, so the caller of Start gets no sign of
				// failure.
				CompasMonitoringGlobals.Debug.AddToListDebug(e.ToString());
			}
		}

		private void CreateFunctionBlocks()
		{
			STExtractor wExtractor = new STExtractor(_inputString);
			while (wExtractor.Read())
			{
				Archive(wExtractor);
				// Words before a function-block keyword are only archived.
				if (STKeyword.GetKeywordOfType(wExtractor.Word) != STKeyword.FunctionBlock)
				{
					continue;
				}
				while (wExtractor.Read())
				{
					Archive(wExtractor);
					// Any keyword between the function-block keyword and its name is a syntax
					// error.
					if (STKeyword.GetKeywordOfType(wExtractor.Word) != null)
					{
						throw new Exception("Syntax error");
					}
					// Words whose identifier type is "" are skipped. The first other word names
					// the block. ParseDeclaration then consumes further words from the same
					// extractor, and the break returns to the outer scan.
					if (!(STIdentifier.GetIdentifierOfType(wExtractor.Word) == ""))
					{
						STFunctionBlock sTFunctionBlock = new STFunctionBlock(this, _listOfFunctionBlocks, wExtractor.Word, wExtractor.LineNumber);
						sTFunctionBlock.ParseDeclaration(wExtractor);
						break;
					}
				}
			}
			// If the extractor's word is empty at this point, this call stores the pending line.
			Archive(wExtractor);
		}

		public void Archive(STExtractor wExtractor)
		{
			if (wExtractor.Word != "")
			{
				if (wExtractor.LineNumber == CurrentLineNumber)
				{
					CurrentTextLine.Add(wExtractor.Word);
					return;
				}
				DicoParsedTextLines.Add(CurrentLineNumber, new STInstructionLine(CurrentTextLine));
				CurrentTextLine = new List<string>();
				CurrentTextLine.Add(wExtractor.Word);
				CurrentLineNumber = wExtractor.LineNumber;
			}
			else if (!DicoParsedTextLines.ContainsKey(CurrentLineNumber))
			{
				DicoParsedTextLines.Add(CurrentLineNumber, new STInstructionLine(CurrentTextLine));
				CurrentTextLine = new List<string>();
			}
		}

		private void LaunchMain()
		{
			STFunctionBlock mainFunctionBlock = GetMainFunctionBlock();
			if (mainFunctionBlock == null)
			{
				throw new Exception("Missing PRG function block");
			}
			_instructionPointer = mainFunctionBlock.FirstInstructionAddress;
			// The dictionary indexer throws KeyNotFoundException if the first instruction address
			// is not a stored line.
			STInstructionLine sTInstructionLine = DicoParsedTextLines[_instructionPointer];
			// The loop body is empty, so all the work happens in Read, and the loop ends when Read
			// returns false.
			do
			{
			}
			while (sTInstructionLine.Read());
		}
	}
}
