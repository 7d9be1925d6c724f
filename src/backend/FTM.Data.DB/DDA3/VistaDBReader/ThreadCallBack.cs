/*
 * Declares a callback delegate that receives an integer value and a text string.
 */
namespace FTM.Data.DB.DDA3.VistaDBReader {
	public delegate void ThreadCallBack(int process, string text);
}
