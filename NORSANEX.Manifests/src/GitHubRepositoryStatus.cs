namespace NORSANEX.Manifests
{
	/// <summary>
	/// Track the status of the validation of a GitHub repository.
	/// </summary>
	public class GitHubRepositoryStatus : UpdatingRepositoryStatus
	{
		/// <summary>
		/// Starts at NotValidated, the enum default.
		/// </summary>
		public enum ValidationStatuses
		{
			NotValidated,
			Valid,
			Invalid,
		}

		private ValidationStatuses validationStatus;
		/// <summary>
		/// Current validation status of the GitHub repository.
		/// </summary>
		public ValidationStatuses ValidationStatus
		{
			get
			{
				return validationStatus;
			}
			set
			{
				// SetField is the base class's setter; it raises PropertyChanged when the value
				// changes.
				SetField(ref validationStatus, value);
			}
		}
	}
}
