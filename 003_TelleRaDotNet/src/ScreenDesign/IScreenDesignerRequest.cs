/*
 * Single callback through which screen design code asks for the task to be saved.
 */
#define MFWINAPI


namespace TelleRa.DotNet.ScreenDesign
{
    public interface IScreenDesignerRequest
    {
        void SaveTaskRequest();
    }
}
