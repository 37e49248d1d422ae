/*
 * Names four trainer control modes, and None is the zero default value.
 */
namespace BradaVel.Presentation.Devices;

public enum TrainerControlMode { None, Ftms, Fec, WahooLegacy }
