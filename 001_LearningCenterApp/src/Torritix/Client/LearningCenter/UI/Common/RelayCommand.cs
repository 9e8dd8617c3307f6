using System;
using System.Windows.Input;
using Torritix.Client.Framework;
using LearningCenterApp.Utils.Log;

namespace Torritix.Client.LearningCenter.UI.Common
{
	/// <summary>
	/// a command, Binded to a ViewModel which is a <see cref="ICommand"/> ,eg. button command
	/// </summary>
	public class RelayCommand : ICommand
	{
		#region Private Variable

		private readonly Action<object> execute;
		private readonly Predicate<object> canExecute;

		#endregion Private Variable

		#region Public Construction

		/// <summary>
		/// Constructs the relay command with the execute item.
		/// </summary>
		/// <param name="execute">The execute.</param>
		public RelayCommand(Action<object> execute)
			: this(execute, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the RelayCommand class.
		/// </summary>
		public RelayCommand(Action<object> execute, Predicate<object> canExecute)
		{
			if (execute == null)
			{
				throw new ArgumentNullException("execute");
			}
			this.execute = execute;
			this.canExecute = canExecute;
		}

		#endregion Public Construction

		#region ICommand Members

		/// <summary>
		/// Occurs when changes occur that affect whether or not the command should execute.
		/// </summary>
		public event EventHandler CanExecuteChanged
		{
			add
			{
				CommandManager.RequerySuggested += value;
			}
			remove
			{
				CommandManager.RequerySuggested -= value;
			}
		}

		/// <summary>
		/// Determines whether this instance can be executed with the specified parameter.
		/// </summary>
		public bool CanExecute(object parameter)
		{
			return canExecute == null || canExecute(parameter);
		}

		/// <summary>
		/// Executes the command on the specified parameter.
		/// </summary>
		public void Execute(object parameter)
		{
			Tryblock.Run(() => execute(parameter), LogManager.Logger, ex => LogManager.Logger.Error(ex));
		}

		#endregion ICommand Members
	}
}
