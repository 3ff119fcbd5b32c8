{"mp_1002_ref": "mp_1002_env\n"}
