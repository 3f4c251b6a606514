namespace AlleNor.MetaDataOperations
{
	/// <summary>
	/// None is zero, the enum default, so an unset type matches no real operation.
	/// </summary>
	public enum OperationType
	{
		/// <summary>
		/// place holder to verify if the data submitted by the caller is not faulty
		/// </summary>
		None=0,

		CreateInstance,

		MethodCall,

		SetProperty,

		GetProperty,

		SetField,

		GetField,

		StaticMethodCall,

		StaticSetProperty,

		StaticGetProperty,

		StaticSetField,

		StaticGetField,

		MoveObject
	}
}
