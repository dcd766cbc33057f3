using dravalio.schoolmaster.apply_guksun;

// guksun: both semesters; guksun chasi: session numbers; guksun <ayear> <hakgi>: one semester
var scheduler = new GukYoulScheduler();
if (args.Length == 0) scheduler.guk_youl_apply();
else if (args[0] == "chasi") scheduler.set_chasi_all();
else scheduler.guk_youl_apply_hakgi(args[0], args[1]);
