/*
 * Lists four radio states, and Unknown is the zero default value.
 */
namespace BradaVel.Presentation.Devices;

public enum BleRadio { Unknown, On, Off, Absent }
