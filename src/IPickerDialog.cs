/*
 * Declares a modal picker: set the picker and working contexts, call ShowDialog, then read
 * Selection for the chosen item.
 */
using System . Windows . Forms ; using Siemens.Automation.Basics ; using FrameApplication = Siemens.Automation.FrameApplication ;
namespace Siemens.Welrator.Tech.Base . DOSelector {
public interface IPickerDialog {
FrameApplication . ObjectPicker . ObjectPickerContext PickerContext { set ; } IWorkingContext WorkingContext
{ set ; } Automation . Basics . Browsing . IBrowsable Selection { get ; } DialogResult ShowDialog ( ) ; } }
