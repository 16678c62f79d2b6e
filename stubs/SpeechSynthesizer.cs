// Stand-in for Windows' speech synthesizer (System.Speech.Synthesis), which this machine lacks.
// It speaks nothing: the program prints every line it speaks. Its State is never Speaking.
namespace System.Speech.Synthesis {
	public enum SynthesizerState {
		Ready,
		Speaking
	}

	public class SpeechSynthesizer {
		public int Rate {
			get; set;
		}
		public SynthesizerState State {
			get { return SynthesizerState.Ready; }
		}

		public void Speak(string textToSpeak) {
		}
		public void SpeakAsync(string textToSpeak) {
		}
		public void SpeakAsyncCancelAll() {
		}
	}
}
