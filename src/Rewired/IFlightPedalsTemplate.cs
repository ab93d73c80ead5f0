namespace Rewired
{
    /// <summary>
    /// A template for a Flight Pedals controller.
    /// </summary>
    public interface IFlightPedalsTemplate : IControllerTemplate
    {

        #region Elements

        #region Axes

        /// <summary>
        /// Left pedal.
        /// </summary>
        IControllerTemplateAxis leftPedal { get; }

        /// <summary>
        /// Right pedal.
        /// </summary>
        IControllerTemplateAxis rightPedal { get; }

        /// <summary>
        /// Slide.
        /// </summary>
        IControllerTemplateAxis slide { get; }

        #endregion Axes

        #endregion Elements
    }
}
