using Common.Library;
using System.Windows;

namespace IxvoNix.Core.ConcreteModels.MLC
{
    /// <summary>
    /// A button on SMuC screen, that allows to select function controlled by A-button 
    /// </summary>    
    public class DisplayFunctionButton
    {

        /// <summary>
        /// Gets the function controlled by button
        /// </summary>
        /// <value>
        /// The function.
        /// </value>
        public BUTTON_FUNCTION Function
        {
            get; set;
        }

        /// <summary>
        /// Gets the text of button
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        public string Text
        {
            get; private set;
        }

        /// <summary>
        /// Gets the tooltip of button
        /// </summary>
        /// <value>
        /// The tooltip.
        /// </value>
        public string Tooltip
        {
            get; private set;
        }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        public BUTTON_STATE State
        {
            get; set;
        }
        
        /// <summary>
        /// Gets the color.
        /// </summary>
        /// <value>
        /// The color.
        /// </value>
        public BUTTON_COLOR Color
        {
            get; private set;
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="DisplayFunctionButton"/> can be used.
        /// Usually it means that function cannot be assigned to button due to device's limitation.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can be used; otherwise, <c>false</c>.
        /// </value>
        public bool CanBeUsed
        {
            get; private set;
        }

        /// <summary>
        /// Text is always derived from the function's Description, so it cannot be set separately.
        /// CanBeUsed defaults to true. The static Empty instance is one shared object, so changing
        /// its Function or State affects every place that uses it.
        /// </summary>
        public DisplayFunctionButton(BUTTON_FUNCTION function, string tooltip, BUTTON_COLOR color = BUTTON_COLOR.BLUE, bool canBeUsed = true)
        {
            this.Function = function;
            // Description comes from the library's enum extension.
            this.Text = function.Description();
            this.Tooltip = tooltip;
            this.Color = color;
            this.CanBeUsed = canBeUsed;            
        }

        /// <summary>
        /// An empty button placeholder
        /// </summary>
        public static DisplayFunctionButton Empty = new DisplayFunctionButton(BUTTON_FUNCTION.NONE, "Brak przycisku", BUTTON_COLOR.BLUE, true);
    }
}
