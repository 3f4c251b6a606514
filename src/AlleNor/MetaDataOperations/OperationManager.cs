/*
 * Runs reflection operations against a keyed registry of wrapped objects. ExecuteOperation
 * validates an Operation, and Execute resolves its parameters into an argument array, either as
 * literal values or as references to stored results. Execute then looks up the target by key,
 * performs the create, call, get, set or move, and stores any return value under a new key where
 * later operations can reference it. Every outcome, including thrown exceptions, comes back as an
 * OperationResult. Static helpers sort operations by Sequence and filter them by category, while
 * GetState, GetValue and SetStateValue read or seed the registry between steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using AlleNor.Modelling;
using AlleNor.Diagnostics;
using System.Xml;

namespace AlleNor.MetaDataOperations
{
	/// <remarks>
	/// Not threadsafe
	/// </remarks>
	public class OperationManager
	{
		/// <summary>
		/// Keys map to wrapped objects. A key may hold null, meaning the key is known but has no
		/// object, and such keys still count as present for lookups and moves.
		/// </summary>
		private Dictionary<string, ObjectInstance> _Registry;

		/// <summary>
		/// Seeds the registry and skips pairs whose key is null or empty; a null value still
		/// creates the key, with a null entry.
		/// </summary>
		public OperationManager(IEnumerable<KeyValuePair<string, object>> requiredFields)
		{
			_Registry=new Dictionary<string,ObjectInstance>();
			if(requiredFields!=null) {
				foreach(var field in requiredFields) {
					if(!string.IsNullOrEmpty(field.Key)) {
						SetObjectInstance(field.Key, field.Value);
					}
				}
			}
		}

		#region pvt
		/// <summary>
		/// Called only from ExecuteOperation, which catches anything thrown here, including the
		/// exception from the default branch and failures inside reflection.
		/// </summary>
		private OperationResult Execute(Operation operation, DateTime start)
		{
			OperationResult result=null;

			var objects=GetObjectArray(operation.Params); //result should not be null here, since operation.Params should not be null
			// A null parameter list and an empty one both become null args, so methods are invoked
			// with no arguments and set operations fail their parameter check.
			object[] args =objects==null ? null : (objects.Count==0 ? null : objects.ToArray());

			switch(operation.OperationType)
			{
				case OperationType.CreateInstance:
				{
					// The true argument makes Type.GetType throw when TypeInfo cannot be resolved,
					// instead of returning null.
					var t=Type.GetType(operation.TypeInfo, true);

					var obj=new ObjectInstance(t, args, false);

					if(!string.IsNullOrEmpty(operation.ReturnValueStoreKey)) {
						// The wrapper is stored directly rather than through SetObjectInstance,
						// which would wrap it a second time; with no store key the object is
						// created and then dropped.
						_Registry[operation.ReturnValueStoreKey]=obj;
					}
					var end=DateTime.UtcNow;
					result=new OperationResult(OperationResult.StatusType.Success, start, end, operation, null);
				}
				break;

				case OperationType.MethodCall:
				{
					ObjectInstance obj;
					// GetObjectInstance reports found for a key whose entry is null, and in that
					// case obj is null.
					var fetched=GetObjectInstance(operation.TargetStoreKey, out obj);
					if(fetched) {
						var returnValue=obj.CallInstanceMethod(operation.Action, args);
						if(!string.IsNullOrEmpty(operation.ReturnValueStoreKey)) {
							// The return value is wrapped anew; a null return, as from a void
							// method, stores a null entry under the key.
							SetObjectInstance(operation.ReturnValueStoreKey, returnValue);
						}
						var end=DateTime.UtcNow;
						result=new OperationResult(OperationResult.StatusType.Success, start, end, operation, null);
					} else {
						var end=DateTime.UtcNow;
						// Failures for a missing target use the same moment for start and end,
						// while the missing-argument failures use the start time for both.
						result=new OperationResult(OperationResult.StatusType.Failed, end, end, operation, null, "Target of invocation not found");
					}
				}
				break;

				case OperationType.SetProperty:
				{
					ObjectInstance obj;
					var fetched=GetObjectInstance(operation.TargetStoreKey, out obj);
					if(fetched) {
						// Only args[0] is used; any extra parameters are ignored.
						if(args==null || args.Length==0) {
							result=new OperationResult(OperationResult.StatusType.Failed, start, start, operation, null, "a set operation requires at least one parameter");
						} else {
							obj.SetInstanceProperty(operation.Action, args[0]);
							var end=DateTime.UtcNow;
							result=new OperationResult(OperationResult.StatusType.Success, start, end, operation, null);
						}

					} else {
						var end=DateTime.UtcNow;
						result=new OperationResult(OperationResult.StatusType.Failed, end, end, operation, null, "Target of invocation not found");
					}
				}
				break;

				case OperationType.GetProperty:
				{
					ObjectInstance obj;
					var fetched=GetObjectInstance(operation.TargetStoreKey, out obj);
					if(fetched) {
						var returnValue=obj.GetInstanceProperty(operation.Action);
						if(!string.IsNullOrEmpty(operation.ReturnValueStoreKey)) {
							SetObjectInstance(operation.ReturnValueStoreKey, returnValue);
						}
						var end=DateTime.UtcNow;
						result=new OperationResult(OperationResult.StatusType.Success, start, end, operation, null);
					} else {
						var end=DateTime.UtcNow;
						result=new OperationResult(OperationResult.StatusType.Failed, end, end, operation, null, "Target of invocation not found");
					}
				}
				break;

				case OperationType.SetField:
				{
					ObjectInstance obj;
					var fetched=GetObjectInstance(operation.TargetStoreKey, out obj);
					if(fetched) {
						if(args==null || args.Length==0) {
							result=new OperationResult(OperationResult.StatusType.Failed, start, start, operation, null, "a set operation requires at least one parameter");
						} else {
							// The flag pair (false, true) selects an instance field; the static
							// branches below pass (true, false) for properties and (true, true)
							// for fields.
							obj.SetFieldOrProperty(operation.Action, false, true, args[0]);
							var end=DateTime.UtcNow;
							result=new OperationResult(OperationResult.StatusType.Success, start, end, operation, null);
						}
					} else {
						var end=DateTime.UtcNow;
						result=new OperationResult(OperationResult.StatusType.Failed, end, end, operation, null, "Target of invocation not found");
					}
				}
				break;

				case OperationType.GetField:
				{
					ObjectInstance obj;
					var fetched=GetObjectInstance(operation.TargetStoreKey, out obj);
					if(fetched) {
						var returnValue=obj.GetFieldOrProperty(operation.Action, false, true);
						if(!string.IsNullOrEmpty(operation.ReturnValueStoreKey)) {
							SetObjectInstance(operation.ReturnValueStoreKey, returnValue);
						}
						var end=DateTime.UtcNow;
						result=new OperationResult(OperationResult.StatusType.Success, start, end, operation, null);
					} else {
						var end=DateTime.UtcNow;
						result=new OperationResult(OperationResult.StatusType.Failed, end, end, operation, null, "Target of invocation not found");
					}
				}
				break;

				case OperationType.StaticMethodCall:
				{
					ObjectInstance obj;
					var fetched=GetObjectInstance(operation.TargetStoreKey, out obj);
					if(fetched) {
						// Static calls still go through a registered wrapper, because the type to
						// search comes from that wrapper.
						var returnValue=obj.CallStaticMethod(operation.Action, args);
						if(!string.IsNullOrEmpty(operation.ReturnValueStoreKey)) {
							SetObjectInstance(operation.ReturnValueStoreKey, returnValue);
						}
						var end=DateTime.UtcNow;
						result=new OperationResult(OperationResult.StatusType.Success, start, end, operation, null);
					} else {
						var end=DateTime.UtcNow;
						result=new OperationResult(OperationResult.StatusType.Failed, end, end, operation, null, "Target of invocation not found");
					}
				}
				break;

				case OperationType.StaticSetProperty:
				{
					ObjectInstance obj;
					var fetched=GetObjectInstance(operation.TargetStoreKey, out obj);
					if(fetched) {
						if(args==null || args.Length==0) {
							result=new OperationResult(OperationResult.StatusType.Failed, start, start, operation, null, "a set operation requires at least one parameter");
						} else {
							obj.SetFieldOrProperty(operation.Action, true, false, args[0]);
							var end=DateTime.UtcNow;
							result=new OperationResult(OperationResult.StatusType.Success, start, end, operation, null);
						}
					} else {
						var end=DateTime.UtcNow;
						result=new OperationResult(OperationResult.StatusType.Failed, end, end, operation, null, "Target of invocation not found");
					}
				}
				break;

				case OperationType.StaticGetProperty:
				{
					ObjectInstance obj;
					var fetched=GetObjectInstance(operation.TargetStoreKey, out obj);
					if(fetched) {
						var returnValue=obj.GetFieldOrProperty(operation.Action, true, false);
						if(!string.IsNullOrEmpty(operation.ReturnValueStoreKey)) {
							SetObjectInstance(operation.ReturnValueStoreKey, returnValue);
						}
						var end=DateTime.UtcNow;
						result=new OperationResult(OperationResult.StatusType.Success, start, end, operation, null);
					} else {
						var end=DateTime.UtcNow;
						result=new OperationResult(OperationResult.StatusType.Failed, end, end, operation, null, "Target of invocation not found");
					}
				}
				break;

				case OperationType.StaticSetField:
				{
					ObjectInstance obj;
					var fetched=GetObjectInstance(operation.TargetStoreKey, out obj);
					if(fetched) {
						if(args==null || args.Length==0) {
							result=new OperationResult(OperationResult.StatusType.Failed, start, start, operation, null, "a set operation requires at least one parameter");
						} else {
							obj.SetFieldOrProperty(operation.Action, true, true, args[0]);
							var end=DateTime.UtcNow;
							result=new OperationResult(OperationResult.StatusType.Success, start, end, operation, null);
						}
					} else {
						var end=DateTime.UtcNow;
						result=new OperationResult(OperationResult.StatusType.Failed, end, end, operation, null, "Target of invocation not found");
					}
				}
				break;

				case OperationType.StaticGetField:
				{
					ObjectInstance obj;
					var fetched=GetObjectInstance(operation.TargetStoreKey, out obj);
					if(fetched) {
						var returnValue=obj.GetFieldOrProperty(operation.Action, true, true);
						if(!string.IsNullOrEmpty(operation.ReturnValueStoreKey)) {
							SetObjectInstance(operation.ReturnValueStoreKey, returnValue);
						}
						var end=DateTime.UtcNow;
						result=new OperationResult(OperationResult.StatusType.Success, start, end, operation, null);
					} else {
						var end=DateTime.UtcNow;
						result=new OperationResult(OperationResult.StatusType.Failed, end, end, operation, null, "Target of invocation not found");
					}
				}
				break;

				case OperationType.MoveObject:
				{
					// Moves the entry between keys. The source key is kept but set to null, and
					// its wrapper goes to ReturnValueStoreKey. Example: with A holding an object,
					// moving A to B leaves A:null and B:object; a missing A puts null under B.
					var moved=AssignNull(operation.TargetStoreKey);
					if(!string.IsNullOrEmpty(operation.ReturnValueStoreKey)) {
						// Without a store key, the object is simply released from the registry and
						// the source key keeps a null entry.
						_Registry[operation.ReturnValueStoreKey]=moved;
					}
					var end=DateTime.UtcNow;
					result=new OperationResult(OperationResult.StatusType.Success, start, end, operation, null);
				}
				break;

				// None and any unlisted type end here; the thrown exception becomes a Failed
				// result in ExecuteOperation.
				default: Exceptions.ThrowInvalidOps(operation.OperationType.ToString(), "The specified operation was not implemented");
				break;

			} //switch

			return result;
		}

		/// <summary>
		/// Wraps a non-null value in a new ObjectInstance, replacing whatever the key held; a null
		/// value stores a null entry. Returns the new wrapper, or null for a null value.
		/// </summary>
		private ObjectInstance SetObjectInstance(string key, object objGet)
		{
			InputValidator.ArgumentNullCheck(key, "key");

			ObjectInstance result=null;
			if(objGet!=null) {
				result=new ObjectInstance(objGet);
				_Registry[key]=result;
			} else {
				_Registry[key]=null;
			}
			return result;
		}

		/// <summary>
		/// Found means the key exists, whether or not its entry is null.
		/// </summary>
		private bool GetObjectInstance(string key, out ObjectInstance obj)
		{
			bool found;
			if(_Registry.ContainsKey(key)) {
				obj=_Registry[key];
				found=true;
			} else {
				obj=null;
				found=false;
			}
			return found;
		}

		/// <summary>
		/// returns ObjectInstance everntually
		/// returns null if the key is not found or the object is null
		/// </summary>
		private ObjectInstance AssignNull(string key)
		{
			ObjectInstance result;

			// Absent keys are not added, so nulling an unknown key leaves the registry unchanged
			// and returns null.
			if(_Registry.ContainsKey(key)) {
				result=_Registry[key];
				_Registry[key]=null;
			} else {
				result=null;
			}
			return result;
		}

		/// <summary>
		/// Builds the argument list in parameter order, one entry per Param, so positions line up
		/// with the target's signature. A null Param gives a null argument. A LookUpKey Param
		/// treats Value as a registry key and yields the stored object, or null when the key is
		/// missing or holds null. Every other Param is converted by GetTypedValue. Returns null
		/// only when list is null.
		/// </summary>
		private List<object> GetObjectArray(IEnumerable<Param> list)
		{
			List<object> objs=null;

			//may not be null
			if(list!=null) {
				objs=new List<object>();
				foreach(var p in list) {
					if(p==null) {
						objs.Add(null);
					} else {
						if(p.TypeCode==MetaType.TypeCodes.LookUpKey) {
							ObjectInstance obj;
							bool found=GetObjectInstance(p.Value, out obj);
							if(found) {
								if(obj==null) {
									objs.Add(null);
								} else {
									objs.Add(obj.Instance);
								}
							} else {
								objs.Add(null);
							}
						} else {
							objs.Add(GetTypedValue(p));
						}
					}
				}
			}
			return objs;
		}

		/// <summary>
		/// this method cannot be used to get typed value for Type LookUpKey
		/// </summary>
		/// <returns>could return null</returns>
		private object GetTypedValue(Param param)
		{
			object o;

			// Converts the string Value according to TypeCode. XmlConvert reads XML Schema forms
			// independent of culture: Boolean accepts true, false, 1 and 0, and numbers use a
			// period as the decimal separator, e.g. "2.5" becomes 2.5 as Double.
			switch(param.TypeCode)
			{
				case MetaType.TypeCodes.Enum:
					// DataType must be a type name that Type.GetType can resolve; Enum.Parse then
					// matches Value against member names case-sensitively.
					Type t=Type.GetType(param.DataType);
					o=Enum.Parse(t, param.Value);
				break;

				case MetaType.TypeCodes.Object:
					// Object parameters carry a ready-made wrapper in Data and skip string
					// conversion.
					o=param.Data.Instance;
				break;

				case MetaType.TypeCodes.Boolean:
					o=XmlConvert.ToBoolean(param.Value);
				break;

				case MetaType.TypeCodes.Int32:
					o=XmlConvert.ToInt32(param.Value);
				break;

				case MetaType.TypeCodes.Decimal:
					o=XmlConvert.ToDecimal(param.Value);
				break;

				case MetaType.TypeCodes.Byte:
					o=XmlConvert.ToByte(param.Value);
				break;

				case MetaType.TypeCodes.Byte_Array:
					// Byte arrays travel as Base64 text.
					o=Convert.FromBase64String(param.Value);
				break;

				case MetaType.TypeCodes.DateTimeOffset:
					o=XmlConvert.ToDateTimeOffset(param.Value);
				break;

				case MetaType.TypeCodes.Double:
					o=XmlConvert.ToDouble(param.Value);
				break;

				case MetaType.TypeCodes.Guid:
					o=XmlConvert.ToGuid(param.Value);
				break;

				case MetaType.TypeCodes.Int16:
					o=XmlConvert.ToInt16(param.Value);
				break;

				case MetaType.TypeCodes.Int64:
					o=XmlConvert.ToInt64(param.Value);
				break;

				case MetaType.TypeCodes.Single:
					o=XmlConvert.ToSingle(param.Value);
				break;

				case MetaType.TypeCodes.LookUpKey:
					o=null;
					// LookUpKey values are resolved against the registry in GetObjectArray;
					// reaching this branch throws.
					Exceptions.ThrowInvalidOps("The method can't be used to process 'LookUpKey' Type Codes");
				break;

				default:
					// Codes not listed above pass Value through as the raw string.
					o=param.Value;
				break;
			}

			return o;
		}

		/// <summary>
		/// compares the subject lineage to the hierarchy from left to right
		/// the comparison casing sensitive and therefore last node in hierarchy, 
		/// if it does not contain a wildcard, should exactly match the a node in the subject lineage as well
		/// </summary>
		private static bool BelongsToHierarchy(IEnumerable<string> subject, IEnumerable<string> hierarchy)
		{
			// Prefix match: true when every node of hierarchy equals, ordinally, the node at the
			// same position in subject. Example: subject System/IO/File against System/IO gives
			// true; against System/Net it gives false, and against System/IO/File/Read it gives
			// false because that hierarchy is longer. An empty or null hierarchy matches any
			// subject, and two null or empty inputs give true.
			bool yes=true;

			var isNullSubject=(subject==null);
			var isNullHierarchy=(hierarchy==null);
			if(!isNullSubject || !isNullHierarchy) {
				var subjectList=isNullSubject ? new List<string>(0) : new List<string>(subject);
				var hierarchyList=isNullHierarchy ? new List<string>(0) : new List<string>(hierarchy);

				if(!(subjectList.Count==0 && hierarchyList.Count==0)) {
					var hierarchySize=hierarchyList.Count;
					var subjectListSize=subjectList.Count;

					if(hierarchySize>subjectListSize) {
						yes=false;
					} else {
						int subjectIterator;
						string category;
						for(subjectIterator=0; subjectIterator<hierarchySize; subjectIterator++) {
							category=subjectList[subjectIterator];
							if(!hierarchyList[subjectIterator].Equals(category, StringComparison.Ordinal)) {
								yes=false;
								break;
							}
						}
					}
				}
			}
			return yes;
		}

		/// <summary>
		/// True as soon as any entry of categoriesToFind equals, ordinally, any entry of
		/// categoryList; the outer break stops the scan after the first hit. If either sequence is
		/// empty, the result is false.
		/// </summary>
		private static bool ContainedInCategory(IEnumerable<string> categoryList, IEnumerable<string> categoriesToFind)
		{
			bool contains=false;
			foreach(var c1 in categoriesToFind) {
				foreach(var c2 in categoryList) {
					if(c1.Equals(c2, StringComparison.Ordinal)) {
						contains=true;
						break;
					}
				}
				if(contains) {
					break;
				}
			}
			return contains;
		}
		#endregion

		#region public
		/// <summary>
		/// needed to debug
		/// </summary>
		public StringBuilder GetStateAsString()
		{
			// Each registry key becomes one line of the form key: value. Values whose ToString
			// exceeds 150 characters are replaced by their type name, e.g. a 200-character string
			// prints as "(Long string). Type: String"; null entries print <NULL>.
			var dict=GetState();
			var sb=new StringBuilder();

			if(dict!=null) {
				object tmp;
				string s;

				foreach(var i in dict) {
					tmp=i.Value;
					if(tmp!=null) {

						s=tmp.ToString();
						sb.Append(i.Key).Append(": ").Append(s.Length>150 ? ("(Long string). Type: "+tmp.GetType().Name) : s).AppendLine();

					} else {
						sb.Append(i.Key).AppendLine(":<NULL>");
					}
				}
			}

			return sb;
		}

		public void SetStateValue(string key, object value)
		{
			InputValidator.ArgumentNullOrEmptyCheck(key, "key");

			// A null value only clears an existing key through AssignNull and never adds a new
			// one; a non-null value is wrapped and stored, overwriting any entry.
			if(value==null) {
				AssignNull(key);
			} else {
				SetObjectInstance(key, value);
			}
		}

		public Dictionary<string, object> GetState()
		{
			Dictionary<string, object> dict;

			// Returns a snapshot of unwrapped instances, never null. Later registry changes do not
			// alter the snapshot, though the objects themselves are the same references.
			if(_Registry!=null && _Registry.Count>0) {
				dict=new Dictionary<string, object>(_Registry.Count);
				foreach(var i in _Registry) {
					dict.Add(i.Key, i.Value==null ? null : i.Value.Instance);
				}
			} else {
				dict=new Dictionary<string, object>();
			}
			
			return dict;
		}

		public object GetValue(string registryKey)
		{
			object result;
			// A missing key and a key holding null both give null, so callers cannot tell the two
			// apart here.
			if(_Registry.ContainsKey(registryKey)) {
				var obj=_Registry[registryKey];
				if(obj!=null) {
					result=obj.Instance;
				} else {
					result=null;
				}
			} else {
				result=null;
			}

			return result;
		}

		/// <summary>
		/// Does not throw an error if the operation fails; instead, it returns the result
		/// </summary>
		/// <returns>never returns null</returns>
		public OperationResult ExecuteOperation(Operation operation)
		{
			// Operation.Validate runs before anything is touched. A failed check yields
			// FailedArgCheck with default timestamps and the validation message, and Execute is
			// not called.
			InputValidator.ArgumentNullCheck(operation, "operation");

			OperationResult result;

			var start=DateTime.UtcNow;
			string err;
			var isValid=operation.Validate(out err);
			if(isValid) {
				try {
					result=Execute(operation, start);
				} catch(Exception exc) {
					// Any exception from Execute is captured, not rethrown; the result carries the
					// exception and a message that combines its messages with the stack trace.
					result=new OperationResult(OperationResult.StatusType.Failed, start, DateTime.UtcNow, operation, exc, string.Format("Error occured while executing operation {0}. Message: '{1}'", operation.Name, ExceptionWriter.GetMessages(exc).AppendLine().Append(exc.StackTrace).ToString()));
				}
			} else {
				result=new OperationResult(OperationResult.StatusType.FailedArgCheck, default(DateTime), default(DateTime), operation, null, err);
			}

			return result;
		}

		/// <summary>
		/// Returns a copy of operations, or null for null input. Sequence must be set on all
		/// operations or on none, and a mix throws. When all have it, the copy is ordered ascending
		/// by Sequence; otherwise input order is kept. List.Sort is not stable, so operations with
		/// equal Sequence values may come out in either order.
		/// </summary>
		public static List<Operation> SortOperations(IEnumerable<Operation> operations)
		{
			List<Operation> result=null;

			if(operations!=null) {
				result=new List<Operation>();
				result.AddRange(operations);

				// These flags record whether any operation seen so far lacks a Sequence and
				// whether any has one; both being true means a mix.
				bool allOpsHaveNoSequence=false;
				bool allOpsHaveSequence=false;
				foreach(var op in operations) {
					if(op.Sequence.HasValue) {
						allOpsHaveSequence=true;
					} else {
						allOpsHaveNoSequence=true;
					}

					if(allOpsHaveSequence) {
						if(allOpsHaveNoSequence) {
							Exceptions.ThrowInvalidOps("Either all Sequence fields are assigned or none at all");
						}
					}
				}

				if(allOpsHaveSequence) {
					result.Sort((o1, o2) => o1.Sequence.Value.CompareTo(o2.Sequence.Value));
				}
			}

			return result;
		}

		/// <summary>
		/// This method does not (yet) aim to return subsets of operations which belong to a section of a tree; e.g only the initial provisioning tree is useful, other stuff not so much
		/// </summary>
		/// <param name="excludedCategoryHierarchies">an operation category hierarchy that e.g. begins with System, then IO and the next nodes of the hierarchy may be any category; the comparison would be like 'System/IO/*'</param>
		public static List<Operation> GetSubsetOfOperations(IEnumerable<Operation> masterSet, params IEnumerable<string>[] excludedCategoryHierarchies)
		{
			List<Operation> result;

			// A params array is null only when the caller passes null explicitly. A call with no
			// hierarchies gives an empty array, so Any finds nothing and every operation is kept.
			if(excludedCategoryHierarchies==null) {
				result=new List<Operation>(masterSet);
			} else {
				result=new List<Operation>();

				foreach(var op in masterSet) {
					// An operation is dropped when any excluded hierarchy is a prefix of its
					// CategoryHierarchy, as BelongsToHierarchy decides; an empty excluded
					// hierarchy therefore drops every operation.
					if(!excludedCategoryHierarchies.Any(exclude => BelongsToHierarchy(op.CategoryHierarchy, exclude))) {
						result.Add(op);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// This method does not (yet) aim to return subsets of operations which belong to a section of a tree; e.g only the initial provisioning tree is useful, other stuff not so much
		/// </summary>
		public static List<Operation> GetSubsetOfOperations(IEnumerable<Operation> masterSet, params string[] excludedCategories)
		{
			List<Operation> result;

			if(excludedCategories==null) {
				result=new List<Operation>(masterSet);
			} else {
				result=new List<Operation>();

				foreach(var op in masterSet) {
					// Operations without categories are always kept. Others are dropped when any
					// of their categories equals an excluded category exactly; e.g. an operation
					// in System/IO is dropped when IO is excluded.
					if(op.CategoryHierarchy==null || op.CategoryHierarchy.Count==0) {
						result.Add(op);
					} else {
						if(!ContainedInCategory(op.CategoryHierarchy, excludedCategories)) {
							result.Add(op);
						}
					}
				}
			}

			return result;
		}
		#endregion
	}
}
