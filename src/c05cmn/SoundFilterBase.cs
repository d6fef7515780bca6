using UnityEngine;

namespace c05cmn
{
	/// <summary>
	/// Per-channel biquad filter run on the audio thread against the AudioSource on the same
	/// object.
	/// </summary>
	public class SoundFilterBase : MonoBehaviour
	{
	public enum FilterSpecies : byte
	{
		LowPass,
		HighPass,
		BandPass,
		Notch,
		LowShelf,
		HighShelf,
		Peaking
	}
	
	public FilterSpecies Filter;
	
	/// <summary>
	/// freq is in Hz, and stays valid only below half the output sample rate; q is used by low and
	/// high pass and the shelves, bw by band pass, notch and peaking, gain in dB by the shelves and
	/// peaking.
	/// </summary>
	public float freq = 440;
	public float q = 1;
	public float bw = 1;
	public float gain = 0;
	
	
	FilterSpecies mCurrentFilter;
	float mCurrentFreq, mCurrentQ, mCurrentBw, mCurrentGain;
	
	float mSamplerate;
	
	//variables used for filter processing
	float b0a0;
	float b1a0;
	float b2a0;
	float a1a0;
	float a2a0;
	/// <summary>
	/// Last two inputs and outputs per channel; they are sized in Awake from the clip's channel
	/// count, and grown to the output's channel count when that is larger.
	/// </summary>
	float[] in1;
	float[] in2;
	float[] out1;
	float[] out2;
	
	
	void Awake ()
	{
		// Needs an AudioSource with a clip at Awake. The filter runs on the mixer's output, so the
		// coefficients use the output sample rate, not the clip's.
		mSamplerate = AudioSettings.outputSampleRate;//サンプリングレート取得
		setVariables();
		in1 = new float[audio.clip.channels];
		in2 = new float[audio.clip.channels];
		out1 = new float[audio.clip.channels];
		out2 = new float[audio.clip.channels];
	}
	
	//2nd order filter function
	void OnAudioFilterRead (float[] data, int channels)
	{
		// Coefficients are recomputed only when a field changes, so editing values in the
		// inspector takes effect on the next audio block.
		if (mCurrentFilter != Filter || mCurrentFreq != freq || mCurrentQ != q || mCurrentBw != bw || mCurrentGain != gain) //if variables are changed: update
			setVariables ();
		// A mono clip on a stereo output hands in more channels than the clip has.
		if (in1.Length < channels) {
			in1 = new float[channels];
			in2 = new float[channels];
			out1 = new float[channels];
			out2 = new float[channels];
		}
		//2nd order filter
		for (int i = 0; i < data.Length; i += channels) {
			for (int c = 0; c < channels; c++) {
				float curValue = data [i + c];//current audio sample
				// Direct Form I: y = b0 x + b1 x1 + b2 x2 - a1 y1 - a2 y2, with everything already
				// divided by a0.
				data [i + c] = b0a0 * curValue + b1a0 * in1 [c] + b2a0 * in2 [c] - a1a0 * out1 [c] - a2a0 * out2 [c];
				// The history must shift after computing the output, or the current sample would
				// be used as its own delay.
				in2 [c] = in1 [c];
				in1 [c] = curValue;
				out2 [c] = out1 [c];
				out1 [c] = data [i + c];
			}
		}
	}
	
	//set Variables
	void setVariables ()
	{
		mCurrentFilter = Filter;
		mCurrentFreq = freq;
		mCurrentQ = q;
		mCurrentBw = bw;
		mCurrentGain = gain;
		
		switch (mCurrentFilter) {
			case FilterSpecies.LowPass:
				setVariablesLowPassFilter ();
				break;
			case FilterSpecies.HighPass:
				setVariablesHighPassFilter ();
				break;
			case FilterSpecies.BandPass:
				setVariablesBandPassFilter ();
				break;
			case FilterSpecies.Notch:
				setVariablesNotchFilter ();
				break;
			case FilterSpecies.LowShelf:
				setVariablesLowShelfFilter ();
				break;
			case FilterSpecies.HighShelf:
				setVariablesHighShelfFilter ();
				break;
			case FilterSpecies.Peaking:
				setVariablesPeakingFilter ();
				break;
		}

	}

	void setVariablesLowPassFilter ()
	{
		// Example: 440 Hz at 44100 Hz gives w0 ≈ 0.0627 rad, so sin ≈ 0.0627 and alpha ≈ 0.0313
		// when q is 1.
		float alpha = Mathf.Sin (2 * Mathf.PI * mCurrentFreq / mSamplerate) / (2 * mCurrentQ);
		float norm = 1 + alpha;
		float a1 = -2 * Mathf.Cos (2 * Mathf.PI * mCurrentFreq / mSamplerate);
		float a2 = 1 - alpha;
		float b0 = (1 - Mathf.Cos (2 * Mathf.PI * mCurrentFreq / mSamplerate)) * 0.5f;
		float b1 = 1 - Mathf.Cos (2 * Mathf.PI * mCurrentFreq / mSamplerate);
		float b2 = (1 - Mathf.Cos (2 * Mathf.PI * mCurrentFreq / mSamplerate)) * 0.5f;
		//assign variables
		b0a0 = b0 / norm;
		b1a0 = b1 / norm;
		b2a0 = b2 / norm;
		a1a0 = a1 / norm;
		a2a0 = a2 / norm;
	}

	void setVariablesHighPassFilter ()
	{
		float alpha = Mathf.Sin (2 * Mathf.PI * mCurrentFreq / mSamplerate) / (2 * mCurrentQ);
		float norm = 1 + alpha;
		float a1 = -2 * Mathf.Cos (2 * Mathf.PI * mCurrentFreq / mSamplerate);
		float a2 = 1 - alpha;
		float b0 = (1 + Mathf.Cos (2 * Mathf.PI * mCurrentFreq / mSamplerate)) * 0.5f;
		float b1 = -(1 + Mathf.Cos (2 * Mathf.PI * mCurrentFreq / mSamplerate));
		float b2 = (1 + Mathf.Cos (2 * Mathf.PI * mCurrentFreq / mSamplerate)) * 0.5f;
		//assign variables
		b0a0 = b0 / norm;
		b1a0 = b1 / norm;
		b2a0 = b2 / norm;
		a1a0 = a1 / norm;
		a2a0 = a2 / norm;
	}

	void setVariablesBandPassFilter ()
	{
		// Bandwidth form of alpha, with bw in octaves measured between the −3 dB points.
		float alpha = Mathf.Sin (2 * Mathf.PI * mCurrentFreq / mSamplerate) * (float) System.Math.Sinh (Mathf.Log (2) / 2 * mCurrentBw * 2 * Mathf.PI * mCurrentFreq / mSamplerate / Mathf.Sin (2 * Mathf.PI * mCurrentFreq / mSamplerate));
		float norm = 1 + alpha;
		float a1 = -2 * Mathf.Cos (2 * Mathf.PI * mCurrentFreq / mSamplerate);
		float a2 = 1 - alpha;
		float b0 = alpha;
		float b1 = 0;
		float b2 = -alpha;
		//assign variables
		b0a0 = b0 / norm;
		b1a0 = b1 / norm;
		b2a0 = b2 / norm;
		a1a0 = a1 / norm;
		a2a0 = a2 / norm;
	}

	void setVariablesNotchFilter ()
	{
		float alpha = Mathf.Sin (2 * Mathf.PI * mCurrentFreq / mSamplerate) * (float) System.Math.Sinh (Mathf.Log (2) / 2 * mCurrentBw * 2 * Mathf.PI * mCurrentFreq / mSamplerate / Mathf.Sin (2 * Mathf.PI * mCurrentFreq / mSamplerate));
		float norm = 1 + alpha;
		float a1 = -2 * Mathf.Cos (2 * Mathf.PI * mCurrentFreq / mSamplerate);
		float a2 = 1 - alpha;
		float b0 = 1;
		float b1 = -2 * Mathf.Cos (2 * Mathf.PI * mCurrentFreq / mSamplerate);
		float b2 = 1; 
		//assign variables
		b0a0 = b0 / norm;
		b1a0 = b1 / norm;
		b2a0 = b2 / norm;
		a1a0 = a1 / norm;
		a2a0 = a2 / norm;
	}

	void setVariablesLowShelfFilter ()
	{
		// A is the square root of the linear gain: gain 6 dB gives A ≈ 1.41, and 0 dB gives A = 1,
		// which passes the signal unchanged.
		float A = Mathf.Pow (10, mCurrentGain / 40);
		// q must be nonzero here, or alpha becomes infinite and the coefficients are lost.
		float alpha = Mathf.Sqrt (A) / mCurrentQ;
		float norm = (A + 1) + (A - 1) * Mathf.Cos (2 * Mathf.PI * mCurrentFreq / mSamplerate) + alpha * Mathf.Sin (2 * Mathf.PI * mCurrentFreq / mSamplerate);
		float a1 = -2 * ((A - 1) + (A + 1) * Mathf.Cos (2 * Mathf.PI * mCurrentFreq / mSamplerate));
		float a2 = (A + 1) + (A - 1) * Mathf.Cos (2 * Mathf.PI * mCurrentFreq / mSamplerate) - alpha * Mathf.Sin (2 * Mathf.PI * mCurrentFreq / mSamplerate);
		float b0 = A * ((A + 1) - (A - 1) * Mathf.Cos (2 * Mathf.PI * mCurrentFreq / mSamplerate) + alpha * Mathf.Sin (2 * Mathf.PI * mCurrentFreq / mSamplerate));
		float b1 = 2 * A * ((A - 1) - (A + 1) * Mathf.Cos (2 * Mathf.PI * mCurrentFreq / mSamplerate)); 
		float b2 = A * ((A + 1) - (A - 1) * Mathf.Cos (2 * Mathf.PI * mCurrentFreq / mSamplerate) - alpha * Mathf.Sin (2 * Mathf.PI * mCurrentFreq / mSamplerate));
		//assign variables
		b0a0 = b0 / norm;
		b1a0 = b1 / norm;
		b2a0 = b2 / norm;
		a1a0 = a1 / norm;
		a2a0 = a2 / norm;
	}

	void setVariablesHighShelfFilter ()
	{
		float A = Mathf.Pow (10, mCurrentGain / 40);
		float alpha = Mathf.Sqrt (A) / mCurrentQ;
		float norm = (A + 1) - (A - 1) * Mathf.Cos (2 * Mathf.PI * mCurrentFreq / mSamplerate) + alpha * Mathf.Sin (2 * Mathf.PI * mCurrentFreq / mSamplerate);
		float a1 = 2 * ((A - 1) - (A + 1) * Mathf.Cos (2 * Mathf.PI * mCurrentFreq / mSamplerate));
		float a2 = (A + 1) - (A - 1) * Mathf.Cos (2 * Mathf.PI * mCurrentFreq / mSamplerate) - alpha * Mathf.Sin (2 * Mathf.PI * mCurrentFreq / mSamplerate);
		float b0 = A * ((A + 1) + (A - 1) * Mathf.Cos (2 * Mathf.PI * mCurrentFreq / mSamplerate) + alpha * Mathf.Sin (2 * Mathf.PI * mCurrentFreq / mSamplerate));
		float b1 = -2 * A * ((A - 1) + (A + 1) * Mathf.Cos (2 * Mathf.PI * mCurrentFreq / mSamplerate)); 
		float b2 = A * ((A + 1) + (A - 1) * Mathf.Cos (2 * Mathf.PI * mCurrentFreq / mSamplerate) - alpha * Mathf.Sin (2 * Mathf.PI * mCurrentFreq / mSamplerate));
		//assign variables
		b0a0 = b0 / norm;
		b1a0 = b1 / norm;
		b2a0 = b2 / norm;
		a1a0 = a1 / norm;
		a2a0 = a2 / norm;
	}

	void setVariablesPeakingFilter ()
	{
		float alpha = Mathf.Sin (2 * Mathf.PI * mCurrentFreq / mSamplerate) * (float) System.Math.Sinh (Mathf.Log (2) / 2 * mCurrentBw * 2 * Mathf.PI * mCurrentFreq / mSamplerate / Mathf.Sin (2 * Mathf.PI * mCurrentFreq / mSamplerate));
		float A = Mathf.Pow (10, mCurrentGain / 40);
		float norm = 1 + alpha / A;
		float a1 = -2 * Mathf.Cos (2 * Mathf.PI * mCurrentFreq / mSamplerate);
		float a2 = 1 - alpha / A;
		float b0 = 1 + alpha * A;
		float b1 = -2 * Mathf.Cos (2 * Mathf.PI * mCurrentFreq / mSamplerate);
		float b2 = 1 - alpha * A; 
		//assign variables
		b0a0 = b0 / norm;
		b1a0 = b1 / norm;
		b2a0 = b2 / norm;
		a1a0 = a1 / norm;
		a2a0 = a2 / norm;
	}
}
}
