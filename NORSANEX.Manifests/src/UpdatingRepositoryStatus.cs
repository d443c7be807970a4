/*
 * Holds the status of a repository update check and notifies listeners through PropertyChanged.
 * Property setters go through SetField, which raises the event only when the new value differs
 * under the default equality comparer. Changes inside the Exceptions collection are forwarded as a
 * change of the Exceptions property, and replacing the collection moves that forwarding to the new
 * one.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace NORSANEX.Manifests
{
	public class UpdatingRepositoryStatus : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler? PropertyChanged;
		
		bool checkingForUpdates;
		public bool IsCheckingForUpdates
		{
			get => this.checkingForUpdates;
			set => this.SetField(ref this.checkingForUpdates, value);
		}
		
		Dictionary<string, UpdateResultsItem>? lastResults;
		public Dictionary<string, UpdateResultsItem>? LastResults
		{
			get => this.lastResults;
			set => this.SetField(ref this.lastResults, value);
		}

		ObservableCollection<Exception> exceptions = new ObservableCollection<Exception>();
		public ObservableCollection<Exception> Exceptions
		{
			get => this.exceptions;
			set
			{
				// Detaching first stops the old collection from still raising Exceptions
				// notifications for this object.
				this.exceptions.CollectionChanged -= this.Exceptions_CollectionChanged;
				this.SetField(ref this.exceptions, value);
				this.exceptions.CollectionChanged += this.Exceptions_CollectionChanged;
			}
		}
		
		public UpdatingRepositoryStatus()
		{
			this.exceptions.CollectionChanged += this.Exceptions_CollectionChanged;
		}
		
		void Exceptions_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.Exceptions)));
		}
		
		protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
		{
			if (EqualityComparer<T>.Default.Equals(field, value)) return false;
			field = value;
			// CallerMemberName fills in the calling property's name, such as IsCheckingForUpdates.
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			return true;
		}
	}
}
