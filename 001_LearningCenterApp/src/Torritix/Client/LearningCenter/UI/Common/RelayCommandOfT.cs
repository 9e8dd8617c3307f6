using System;
using System.Windows.Input;
using Torritix.Client.Framework;

namespace Torritix.Client.LearningCenter.UI.Common
{    
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Predicate<T> canExecute;

        /// <constructor date="2014-01-22">
        /// <description>Creates a new command that can always execute.</description>
        /// </constructor>
        public RelayCommand(Action<T> execute) : this(execute, null)
        {

        }

        /// <constructor date="2014-01-22">
        /// <description>Creates a new command.</description>
        /// </constructor>
        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            if (execute == null) { throw new ArgumentNullException("execute"); }

            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <function date="2014-01-22">
        /// <description>Used in place of the regular CanExecuteChanged event declaration</description>
        /// <returns type=" void"/>
        /// </function>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <function date="2014-01-22">
        /// <description>Executes the delegate that is stored as a reference in execute property and takes parameter as input, returns type void.</description>
        /// <parameter name="parameter" type="T">The action to execute on the command</parameter> 
        /// </function>
        public void Execute(T parameter)
        {
            this.execute(parameter);
        }

        /// <function date="2014-01-22">
        /// <description>Executes the delegate that is stored in canExecute property to determine the parameter is not of type null, returns type bool </description>
        /// <parameter name="parameter" type="object">The action to execute on the command</parameter> 
        /// <returns type="bool"/>
        /// </function>
        public bool CanExecute(object parameter)
        {
            return this.canExecute == null || this.canExecute((T)(parameter ?? default(T)));
        }

        /// <function date="2014-01-22">
        /// <description>Executes the delegate that is stored in execute property.</description>
        /// <parameter name="parameter" type="object">The action to execute on the command</parameter> 
        /// </function>
        public void Execute(object parameter)
        {
            Tryblock.Run(() => execute((T)parameter), LearningCenterApp.Utils.Log.LogManager.Logger, ex => LearningCenterApp.Utils.Log.LogManager.Logger.Error(ex)); 
        }
    }
}
