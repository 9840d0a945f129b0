// Stand-in for the post-processing stack (UnityEngine.PostProcessing), with only the members that
// the game's scripts call: the profile keeps each effect's switch; nothing is rendered.
namespace UnityEngine.PostProcessing {
	public class PostProcessingModel {
		public bool enabled;
	}

	public class PostProcessingProfile {
		public PostProcessingModel ambientOcclusion = new PostProcessingModel();
		public PostProcessingModel vignette = new PostProcessingModel();
		public PostProcessingModel motionBlur = new PostProcessingModel();
		public PostProcessingModel antialiasing = new PostProcessingModel();
	}

	public class PostProcessingBehaviour : Behaviour {
		public PostProcessingProfile profile = new PostProcessingProfile();
	}
}
