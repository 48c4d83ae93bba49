namespace JGeneral
{
	/// <summary>
	/// The outcome of an operation: whether it succeeded, and its value (on failure, what went wrong).
	/// </summary>
	public class Result<T>
	{
		public bool Success { get; }
		public T Value1 { get; }

		public Result(bool success, T value)
		{
			Success = success;
			Value1 = value;
		}
	}
}
