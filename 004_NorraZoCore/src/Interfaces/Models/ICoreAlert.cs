/*
 * Declares alert positions and an alert contract that takes a typed state-setting callback.
 */
using System;
namespace NorraZo.Core.Interfaces.Models
{
    public enum AlertPosition{
        Center,
        Bottom
    }
    
    public interface ICoreAlert
    {
		void SetState<TCoreAlert>(Action<TCoreAlert> setInitialStateAction) where TCoreAlert : ICoreAlert;
    }
}
