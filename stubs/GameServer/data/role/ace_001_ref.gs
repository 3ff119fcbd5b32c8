{"ace_001_ref": ""}
