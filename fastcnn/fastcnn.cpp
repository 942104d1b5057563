// fastcnn: the native convolutional network that CPPCNN calls.
// Layers as in Simard et al. (2003): 29x29 input; 5 maps of 13x13 (5x5 kernels, stride 2);
// M2size maps of 5x5 (5x5 kernels on all layer-1 maps, stride 2); N3size units; labels outputs.
#include <cmath>
#include <random>
#include <vector>

// Every layer is a set of maps of side x side units; each unit sees a k x k window (moved by
// stride) on every input map, with the kernel shared by the map. A fully connected layer is
// then a layer of side 1 whose kernel covers the whole input map.
struct Layer
{
	int maps, side, inMaps, inSide, k, stride, nw;
	std::vector<float> p;   // kernel weights, then one bias per unit
	std::vector<float> eps; // step of each weight
	std::vector<float> h;   // second derivative sum of each weight
	std::vector<float> out; // outputs
	std::vector<float> g;   // dE/dout, then dE/da (or the second derivatives)
};

struct Net
{
	int type, labels;
	std::vector<float> in;
	Layer l[4];
};

static const float A = 1.7159f, S = 2.0f / 3.0f;

// calls f(unit, weight index, input index) for every connection of the layer
template <class F> static void each(const Layer &L, F f)
{
	int ss = L.side * L.side, is = L.inSide * L.inSide;
	for (int o = 0; o < L.maps; o++)
		for (int y = 0; y < L.side; y++)
			for (int x = 0; x < L.side; x++)
				for (int i = 0; i < L.inMaps; i++)
					for (int ky = 0; ky < L.k; ky++)
						for (int kx = 0; kx < L.k; kx++)
							f(o * ss + y * L.side + x, ((o * L.inMaps + i) * L.k + ky) * L.k + kx,
								i * is + (y * L.stride + ky) * L.inSide + x * L.stride + kx);
}

static void setup(Layer &L, int maps, int side, int inMaps, int inSide, int k, std::mt19937 &gen)
{
	L.maps = maps; L.side = side; L.inMaps = inMaps; L.inSide = inSide; L.k = k; L.stride = 2;
	L.nw = maps * inMaps * k * k;
	int units = maps * side * side;
	float r = 2.4f / (inMaps * k * k);
	std::uniform_real_distribution<float> u(-r, r);
	L.p.resize(L.nw + units);
	for (size_t i = 0; i < L.p.size(); i++) L.p[i] = u(gen);
	L.eps.assign(L.p.size(), 0.008f);
	L.h.assign(L.p.size(), 0.0f);
	L.out.resize(units);
	L.g.resize(units);
}

static void forward(Net *c, const float *image, float *output)
{
	c->in.assign(image, image + 29 * 29);
	for (int n = 0; n < 4; n++)
	{
		Layer &L = c->l[n];
		const float *in = n ? c->l[n - 1].out.data() : c->in.data();
		for (size_t u = 0; u < L.out.size(); u++) L.g[u] = L.p[L.nw + u];
		each(L, [&](int u, int w, int x) { L.g[u] += L.p[w] * in[x]; });
		for (size_t u = 0; u < L.out.size(); u++) L.out[u] = A * std::tanh(S * L.g[u]);
	}
	for (int i = 0; i < c->labels; i++) output[i] = c->l[3].out[i];
}

// from the derivatives in the last layer's g, down to the input: the gradient (learning, each
// weight taking its step) or, with hessian, the diagonal second derivatives summed in h
static void backward(Net *c, bool hessian)
{
	for (int n = 3; n >= 0; n--)
	{
		Layer &L = c->l[n];
		const float *in = n ? c->l[n - 1].out.data() : c->in.data();
		for (size_t u = 0; u < L.out.size(); u++)
		{
			float t = L.out[u] / A, d = A * S * (1 - t * t);
			L.g[u] *= hessian ? d * d : d;
		}
		if (n)
		{
			std::vector<float> &dx = c->l[n - 1].g;
			dx.assign(dx.size(), 0.0f);
			each(L, [&](int u, int w, int x) { dx[x] += (hessian ? L.p[w] * L.p[w] : L.p[w]) * L.g[u]; });
		}
		if (hessian)
			each(L, [&](int u, int w, int x) { L.h[w] += L.g[u] * in[x] * in[x]; });
		else
			each(L, [&](int u, int w, int x) { L.p[w] -= L.eps[w] * L.g[u] * in[x]; });
		for (size_t u = 0; u < L.out.size(); u++)
		{
			int b = L.nw + u;
			if (hessian) L.h[b] += L.g[u];
			else L.p[b] -= L.eps[b] * L.g[u];
		}
	}
}

template <class T> static void conv(const T *m, T *cm, int msize, int mcalc, const T *kernel, int ksize)
{
	for (int i = 0; i < msize; i++)
		for (int j = 0; j < mcalc; j++)
		{
			T s = 0;
			for (int k = 0; k < ksize; k++) s += m[i * msize + j + k] * kernel[k];
			cm[i * msize + j] = s;
		}
}

extern "C"
{
	void *CreateCNNClass(int type, int M2size, int N3size, int labels)
	{
		Net *c = new Net();
		std::mt19937 gen(1);
		c->type = type;
		c->labels = labels;
		setup(c->l[0], 5, 13, 1, 29, 5, gen);
		setup(c->l[1], M2size, 5, 5, 13, 5, gen);
		setup(c->l[2], N3size, 1, M2size, 5, 5, gen);
		setup(c->l[3], labels, 1, N3size, 1, 1, gen);
		return c;
	}

	void feedForward(void *pc, float *image, float *output)
	{
		forward((Net *)pc, image, output);
	}

	void learnSample(void *pc, float *image, int label, float *output)
	{
		Net *c = (Net *)pc;
		forward(c, image, output);
		for (int i = 0; i < c->labels; i++) c->l[3].g[i] = output[i] - (i == label ? 1.0f : -1.0f);
		backward(c, false);
	}

	float getMse(void *pc, int label, float *output)
	{
		Net *c = (Net *)pc;
		float s = 0;
		for (int i = 0; i < c->labels; i++)
		{
			float d = output[i] - (i == label ? 1.0f : -1.0f);
			s += d * d;
		}
		return s / c->labels;
	}

	void initHessian(void *pc)
	{
		Net *c = (Net *)pc;
		for (Layer &L : c->l) L.h.assign(L.h.size(), 0.0f);
	}

	void backHessian(void *pc)
	{
		Net *c = (Net *)pc;
		c->l[3].g.assign(c->labels, 1.0f);
		backward(c, true);
	}

	void prepareHessian(void *pc, float eta, float miu, int divisor)
	{
		Net *c = (Net *)pc;
		for (Layer &L : c->l)
			for (size_t i = 0; i < L.h.size(); i++) L.eps[i] = eta / (miu + L.h[i] / divisor);
	}

	void getParameters(void *pc, float *p)
	{
		Net *c = (Net *)pc;
		int n = 1;
		for (Layer &L : c->l)
			for (float w : L.p) p[n++] = w;
		p[0] = (float)n;
	}

	void getInternalParameters(void *pc, float *p)
	{
		getParameters(pc, p);
	}

	void setParameters(void *pc, float *p)
	{
		Net *c = (Net *)pc;
		int n = 1;
		for (Layer &L : c->l)
			for (float &w : L.p) w = p[n++];
	}

	void convolve(double *m, double *cm, int msize, int mcalc, double *kernel, int ksize)
	{
		conv(m, cm, msize, mcalc, kernel, ksize);
	}

	void fconvolve(float *m, float *cm, int msize, int mcalc, float *kernel, int ksize)
	{
		conv(m, cm, msize, mcalc, kernel, ksize);
	}
}
