/*
 * Turns a list of stage models into stage view models, one for each stage in list order. Each
 * stage view model is named after its stage and holds one ClipViewModel for each of the stage's
 * clips.
 */
using MovieMaker.Models.Model.Templates;
using WelteTra.Modules.TemplateModule.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WelteTra.Modules.TemplateModule
{
     public static class TemplateModelExt
    {
        public static ObservableCollection<StageViewModel> ToStageViewModel(this System.Collections.Generic.List<StageModel> models)
        {
            ObservableCollection<StageViewModel> stageVms = new ObservableCollection<StageViewModel>();
            // Stage order and the clip order inside each stage are kept, which callers rely on
            // when they flatten the clips by index.
            models.ForEach((stage) =>
            {
                StageViewModel strageVM = new StageViewModel(stage.Name);
                stage.Clips.ForEach((clip) =>
                    {
                        var clipVM = new ClipViewModel(clip);
                        strageVM.Clips.Add(clipVM);

                    });
                stageVms.Add(strageVM);
            });
            return stageVms;
        }
    }
}
