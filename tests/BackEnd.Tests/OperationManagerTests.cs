/*
 * Runs OperationManager over the Counter class. SortOperations orders the operations by Sequence,
 * and they are then run one at a time. Each operation takes its target and its LookUpKey arguments
 * from a registry keyed by string, which starts from the dictionary passed to the constructor. It
 * stores its result there under ReturnValueStoreKey, so later operations read earlier results. The
 * second test checks that bad operations come back with a failure status instead of throwing, and
 * that sorting throws when a Sequence is missing.
 */
using System;
using System.Collections.Generic;
using AlleNor.MetaDataOperations;
using AlleNor.Modelling;
using Xunit;

namespace BackEnd.Tests
{
	public class Counter
	{
		public Counter(int start) { Total = start; }
		public int Total;
		public string Label { get; set; }
		public int Add(int value) { Total += value; return Total; }
		public static int Twice(int value) { return value * 2; }
	}

	public class OperationManagerTests
	{
		static Operation Op(OperationType type, string action, string target, string result, int sequence, string category, params Param[] parameters)
		{
			// Every operation is filed under the category path Test, then the given category,
			// which is what GetSubsetOfOperations filters on.
			return new Operation(type, action, parameters) { TargetStoreKey = target, ReturnValueStoreKey = result, Sequence = sequence, CategoryHierarchy = new List<string> { "Test", category } };
		}

		static Param Key(string key) { return new Param(MetaType.TypeCodes.LookUpKey, key, null); }

		[Fact]
		public void ExecutesSortedOperationsPassingValuesThroughTheRegistry()
		{
			var create = Op(OperationType.CreateInstance, null, null, "counter", 1, "Create", new Param(MetaType.TypeCodes.Int32, "5", null));
			create.TypeInfo = typeof(Counter).AssemblyQualifiedName;
			// The list is given in reverse sequence order, so the run only works if SortOperations
			// puts it back in order.
			var operations = new List<Operation>
			{
				Op(OperationType.MoveObject, null, "counter", null, 6, "Cleanup"),
				Op(OperationType.StaticMethodCall, "Twice", "counter", "twice", 5, "Call", Key("sum")),
				Op(OperationType.GetProperty, "Label", "counter", "label", 4, "Property"),
				Op(OperationType.SetProperty, "Label", "counter", null, 3, "Property", Key("greeting")),
				Op(OperationType.MethodCall, "Add", "counter", "sum", 2, "Call", Key("increment")),
				create,
			};
			var manager = new OperationManager(new Dictionary<string, object> { { "greeting", "Hello" }, { "increment", 3 } });

			var sorted = OperationManager.SortOperations(operations);
			foreach (var op in sorted)
			{
				var result = manager.ExecuteOperation(op);
				Assert.True(result.Status == OperationResult.StatusType.Success, op.OperationType + ": " + string.Join(" ", result.Messages));
			}

			// Trace: Counter(5). Add with increment 3 gives 8, stored as sum. Label is set to
			// Hello and read back into label. Twice with sum 8 gives 16. MoveObject leaves nothing
			// under counter.
			Assert.Equal(8, manager.GetValue("sum"));
			Assert.Equal("Hello", manager.GetValue("label"));
			Assert.Equal(16, manager.GetValue("twice"));
			Assert.Null(manager.GetValue("counter"));

			// two excluded hierarchies: each operation once, none of the excluded ones
			var subset = OperationManager.GetSubsetOfOperations(sorted, new[] { "Test", "Property" }, new[] { "Test", "Cleanup" });
			// Sequences 3 and 4 fall under Test/Property and 6 under Test/Cleanup, so only 1, 2
			// and 5 remain.
			Assert.Equal(new[] { 1, 2, 5 }, subset.ConvertAll(p => p.Sequence.Value));
		}

		[Fact]
		public void ReportsInvalidAndFailingOperationsWithoutThrowing()
		{
			var manager = new OperationManager(null);

			// With no TargetStoreKey the argument check fails. With a key the registry lacks (the
			// registry starts from null here), execution fails with a message.
			Assert.Equal(OperationResult.StatusType.FailedArgCheck, manager.ExecuteOperation(new Operation(OperationType.MethodCall, "Add")).Status);
			var missingTarget = manager.ExecuteOperation(new Operation(OperationType.MethodCall, "Add") { TargetStoreKey = "nothing" });
			Assert.Equal(OperationResult.StatusType.Failed, missingTarget.Status);
			Assert.Contains("Target of invocation not found", missingTarget.Messages);
			// One operation has no Sequence, and sorting then throws.
			Assert.Throws<InvalidOperationException>(() => OperationManager.SortOperations(new[] { new Operation { Sequence = 1 }, new Operation() }));
		}
	}
}
