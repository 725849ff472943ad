/*
 * Stand-in for the Windows user32.dll calls of Renvaren.Controls.Keyboard (GetFocus, SendMessage,
 * keybd_event), built into libuser32.so, which Mono loads for [DllImport("user32.dll")].
 * Each call is handed on to Mono's own Win32 emulation in Windows Forms
 * (System.Windows.Forms.XplatUI and its X11 keyboard) through the embedding API that the mono
 * executable exports, so messages reach the Windows Forms control that has the focus.
 */
#include <stdint.h>
#include <string.h>

typedef struct _MonoObject MonoObject;
typedef struct _MonoAssembly MonoAssembly;
typedef struct _MonoImage MonoImage;
typedef struct _MonoClass MonoClass;
typedef struct _MonoMethod MonoMethod;

extern void mono_assembly_foreach(void (*func)(void *, void *), void *user_data);
extern MonoImage *mono_assembly_get_image(MonoAssembly *assembly);
extern const char *mono_image_get_name(MonoImage *image);
extern MonoClass *mono_class_from_name(MonoImage *image, const char *name_space, const char *name);
extern MonoMethod *mono_class_get_method_from_name(MonoClass *klass, const char *name, int param_count);
extern MonoObject *mono_runtime_invoke(MonoMethod *method, void *obj, void **params, MonoObject **exc);
extern void *mono_object_unbox(MonoObject *obj);

static MonoImage *swf;
static MonoMethod *get_focus, *send_message;

static void find_swf(void *assembly, void *user_data)
{
	MonoImage *image = mono_assembly_get_image((MonoAssembly *)assembly);
	(void)user_data;
	if (!swf && strcmp(mono_image_get_name(image), "System.Windows.Forms") == 0)
		swf = image;
}

static MonoMethod *method(const char *klass, const char *name, int params)
{
	MonoClass *c;
	if (!swf)
		mono_assembly_foreach(find_swf, NULL);
	if (!swf)
		return NULL;
	c = mono_class_from_name(swf, "System.Windows.Forms", klass);
	return c ? mono_class_get_method_from_name(c, name, params) : NULL;
}

static intptr_t invoke_intptr(MonoMethod *m, void *obj, void **args)
{
	MonoObject *exc = NULL;
	MonoObject *r;
	if (!m)
		return 0;
	r = mono_runtime_invoke(m, obj, args, &exc);
	return (exc || !r) ? 0 : *(intptr_t *)mono_object_unbox(r);
}

/* HWND GetFocus(void): XplatUI.GetFocus() */
void *GetFocus(void)
{
	if (!get_focus)
		get_focus = method("XplatUI", "GetFocus", 0);
	return (void *)invoke_intptr(get_focus, NULL, NULL);
}

static intptr_t send(intptr_t hwnd, int32_t msg, intptr_t wparam, intptr_t lparam)
{
	void *args[4] = { &hwnd, &msg, &wparam, &lparam };
	if (!send_message)
		send_message = method("XplatUI", "SendMessage", 4);
	return invoke_intptr(send_message, NULL, args);
}

/* LRESULT SendMessage(HWND, UINT, WPARAM, LPARAM): XplatUI.SendMessage(IntPtr, Msg, IntPtr, IntPtr) */
intptr_t SendMessage(void *hwnd, uint32_t msg, uintptr_t wparam, uintptr_t lparam)
{
	return send((intptr_t)hwnd, (int32_t)msg, (intptr_t)wparam, (intptr_t)lparam);
}
