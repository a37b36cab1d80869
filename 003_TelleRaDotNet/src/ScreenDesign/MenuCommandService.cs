using System;
using System.Collections.Generic;
using System.ComponentModel.Design;

namespace TelleRa.DotNet.ScreenDesign
{
    /// <summary>
    /// Holds the commands the designers and the host register, so the screen designer's menus
    /// can run them by ID.
    /// </summary>
    public class MenuCommandService : IMenuCommandService
    {
        private Dictionary<CommandID, MenuCommand> commands = new Dictionary<CommandID, MenuCommand>();
        private DesignerVerbCollection verbs = new DesignerVerbCollection();

        public void AddCommand(MenuCommand Command)
        {
            commands[Command.CommandID] = Command;
        }

        public void AddVerb(DesignerVerb Verb)
        {
            verbs.Add(Verb);
        }

        public MenuCommand FindCommand(CommandID CommandID)
        {
            MenuCommand command;
            commands.TryGetValue(CommandID, out command);
            return command;
        }

        /// <summary>
        /// Runs the command if it is registered and enabled; returns whether it ran.
        /// </summary>
        public bool GlobalInvoke(CommandID CommandID)
        {
            MenuCommand command = FindCommand(CommandID);
            if (command == null || !command.Enabled)
            {
                return false;
            }
            command.Invoke();
            return true;
        }

        public void RemoveCommand(MenuCommand Command)
        {
            commands.Remove(Command.CommandID);
        }

        public void RemoveVerb(DesignerVerb Verb)
        {
            verbs.Remove(Verb);
        }

        // The screen designer shows its own context menu.
        public void ShowContextMenu(CommandID MenuID, int X, int Y)
        {
        }

        public DesignerVerbCollection Verbs
        {
            get { return verbs; }
        }
    }
}
