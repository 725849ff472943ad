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
typedef struct _MonoClassField MonoClassField;
typedef struct _MonoDomain MonoDomain;
typedef struct _MonoVTable MonoVTable;
typedef struct _MonoString MonoString;

extern void mono_assembly_foreach(void (*func)(void *, void *), void *user_data);
extern MonoImage *mono_assembly_get_image(MonoAssembly *assembly);
extern const char *mono_image_get_name(MonoImage *image);
extern MonoClass *mono_class_from_name(MonoImage *image, const char *name_space, const char *name);
extern MonoMethod *mono_class_get_method_from_name(MonoClass *klass, const char *name, int param_count);
extern MonoObject *mono_runtime_invoke(MonoMethod *method, void *obj, void **params, MonoObject **exc);
extern void *mono_object_unbox(MonoObject *obj);
extern MonoClassField *mono_class_get_field_from_name(MonoClass *klass, const char *name);
extern void mono_field_get_value(MonoObject *obj, MonoClassField *field, void *value);
extern void mono_field_static_get_value(MonoVTable *vt, MonoClassField *field, void *value);
extern MonoVTable *mono_class_vtable(MonoDomain *domain, MonoClass *klass);
extern MonoDomain *mono_domain_get(void);
extern uint16_t *mono_string_chars(MonoString *s);
extern int mono_string_length(MonoString *s);

static MonoImage *swf;
static MonoMethod *get_focus, *send_message;

static void find_swf(void *assembly, void *user_data)
{
	MonoImage *image = mono_assembly_get_image((MonoAssembly *)assembly);
	(void)user_data;
	if (!swf && strcmp(mono_image_get_name(image), "System.Windows.Forms") == 0)
		swf = image;
}

static MonoClass *swf_class(const char *klass)
{
	if (!swf)
		mono_assembly_foreach(find_swf, NULL);
	return swf ? mono_class_from_name(swf, "System.Windows.Forms", klass) : NULL;
}

static MonoMethod *method(const char *klass, const char *name, int params)
{
	MonoClass *c = swf_class(klass);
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

#define WM_CHAR 0x0102
#define KEYEVENTF_KEYUP 0x0002

static MonoMethod *send_input, *to_unicode;
static MonoClassField *msg_message, *msg_wparam, *msg_lparam;

/* The X11 driver's keyboard (XplatUIX11.Keyboard), which keeps the key state table. */
static MonoObject *x11_keyboard(void)
{
	MonoObject *kb = NULL;
	MonoClass *x11 = swf_class("XplatUIX11");
	MonoClass *msg = swf_class("MSG");
	MonoClassField *f = x11 ? mono_class_get_field_from_name(x11, "Keyboard") : NULL;
	if (!f || !msg)
		return NULL;
	mono_field_static_get_value(mono_class_vtable(mono_domain_get(), x11), f, &kb);
	if (!send_input) {
		send_input = method("X11Keyboard", "SendKeyboardInput", 5);
		to_unicode = method("X11Keyboard", "ToUnicode", 3);
		msg_message = mono_class_get_field_from_name(msg, "message");
		msg_wparam = mono_class_get_field_from_name(msg, "wParam");
		msg_lparam = mono_class_get_field_from_name(msg, "lParam");
	}
	return (send_input && to_unicode) ? kb : NULL;
}

/*
 * void keybd_event(BYTE bVk, BYTE bScan, DWORD dwFlags, ULONG_PTR dwExtraInfo): as on Windows,
 * the key state changes (so Shift and Ctrl count for the keys after them), the focused window
 * gets WM_KEYDOWN or WM_KEYUP, and a key-down that gives a character under the current state
 * also gets that WM_CHAR (Shift+A 'A', Back 8; none for Delete or the arrows).
 */
void keybd_event(uint8_t vk, uint8_t scan, uint32_t flags, uintptr_t extra)
{
	int32_t vkey = vk, sc = scan, keycode = 0, fl = (int32_t)flags, time = 0, message = 0;
	intptr_t hwnd, wparam = 0, lparam = 0;
	void *input_args[5] = { &vkey, &sc, &keycode, &fl, &time };
	MonoObject *exc = NULL, *msg, *n;
	MonoObject *kb = x11_keyboard();
	(void)extra;
	if (!kb)
		return;
	msg = mono_runtime_invoke(send_input, kb, input_args, &exc);
	if (exc || !msg)
		return;
	mono_field_get_value(msg, msg_message, &message);
	mono_field_get_value(msg, msg_wparam, &wparam);
	mono_field_get_value(msg, msg_lparam, &lparam);
	hwnd = (intptr_t)GetFocus();
	send(hwnd, message, wparam, lparam);

	if (!(flags & KEYEVENTF_KEYUP)) {
		MonoString *chars = NULL;
		void *unicode_args[3] = { &vkey, &sc, &chars };
		n = mono_runtime_invoke(to_unicode, kb, unicode_args, &exc);
		if (!exc && n && *(int32_t *)mono_object_unbox(n) > 0 && chars) {
			uint16_t *c = mono_string_chars(chars);
			int i, len = mono_string_length(chars);
			for (i = 0; i < len; i++)
				send(hwnd, WM_CHAR, c[i], lparam);
		}
	}
}
